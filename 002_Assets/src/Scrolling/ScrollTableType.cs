/*
 * Names the scrolling tables, two bags and a notice, and the row operations applied to them.
 */
namespace Scrolling
{
    public enum ScrollTableType
    {
        bag0, bag1, notice,
        max,
    }
    public enum TableItemOpt
    {
        add, remove, insert,
        update, clear, max
    }
}
