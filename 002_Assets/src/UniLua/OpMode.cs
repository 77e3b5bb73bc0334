/*
 * Names the four instruction layouts by the operand fields each one carries.
 */
namespace UniLua
{
    internal enum OpMode
    {
        iABC, iABx, iAsBx, iAx
    };
}
