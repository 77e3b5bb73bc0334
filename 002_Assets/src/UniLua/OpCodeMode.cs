/*
 * Describes one opcode: whether it is a test that must be followed by a jump, whether it sets
 * register A, its B and C operand modes, and its layout.
 */
namespace UniLua
{
    internal struct OpCodeMode
    {
        public bool TMode;   /* operator is a test (next instruction must be a jump) */
        public bool AMode;   /* instruction set register A */
        public OpArgMask BMode;  /* B arg mode */
        public OpArgMask CMode;  /* C arg mode */
        public OpMode OpMode;    /* op mode */
    }
}
