/*
 * Lists the unary operators (negation, not and length); NOUNOPR means none was found.
 */
namespace UniLua
{
    // unary operators
    //
    public enum UnOpr
    {
        MINUS,
        NOT,
        LEN,
        NOUNOPR,
    }
}
