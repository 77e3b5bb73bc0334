/*
 * Classifies a parsed expression by where its value lives, so the code generator knows how to read
 * it or move it into a register; each member's comment says what its info fields hold.
 */
namespace UniLua
{
    // expression kinds
    //
    public enum ExpKind
    {
        VVOID,          /* when 'expdesc' describes the last expression a list,

                           this kind means an empty list (so, no expression) */
        VNIL,           /* constant nil */
        VTRUE,          /* constant true */
        VFALSE,         /* constant false */
        VK,             /* constant in 'k'; info = index of constant in 'k' */
        VKNUM,          /* constant in numerical value; nval = numerical value */
        /// <summary>
        /// From here on the value is not a parse-time constant; it sits in a register, an upvalue,
        /// an indexed slot, a jump or an emitted instruction.
        /// </summary>
        VNONRELOC,      /* expression has its value in a fixed register;
                        info = result register */
        VLOCAL,         /* local variable; info = local register */
        VUPVAL,         /* upvalue variable; info = index of upvalue in 'Upvalues' */
        /// <summary>
        /// The only kind whose details are split over three fields rather than held in a single
        /// info value.
        /// </summary>
        VINDEXED,       /* indexed variable;
                        ind.vt = whether 't' is register or 'UpValue'
                        ind.t = UpValue/register index of 't'
                        ind.idx = register or constant index of 'idx' (which register/constant) */
        VJMP,           /* expression is a test/comparison;
                        info = pc of corresponding jump instruction */
        VRELOCABLE,     /* expression can put result in any register;
                        info = instruction pc */
        VCALL,          /* expression is a function call; info = instruction pc */
        /// <summary>
        /// Like VCALL, it is identified by the pc of the instruction that produces its values.
        /// </summary>
        VVARARG,        /* vararg expression; info = instruction pc */
    }
}
