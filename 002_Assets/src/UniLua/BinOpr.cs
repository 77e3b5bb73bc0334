/*
 * Lists the binary operators the Lua parser recognizes, with NOBINOPR meaning that no operator was
 * found.
 */
namespace UniLua
{
    // binary operators
    //
    public enum BinOpr
    {
        ADD,
        SUB,
        MUL,
        DIV,
        MOD,
        POW,
        CONCAT,
        EQ,
        LT,
        LE,
        NE,
        GT,
        GE,
        AND,
        OR,
        NOBINOPR,
    }
}
