/*
 * Tells how an instruction operand is used: not at all, plainly, as a register or jump offset, or
 * as a constant.
 */
namespace UniLua
{
    internal enum OpArgMask
    {
        OpArgN,  /* argument is not used */
        OpArgU,  /* argument is used */
        OpArgR,  /* argument is a register or a jump offset */
        OpArgK   /* argument is a constant or register/constant */
    }
}
