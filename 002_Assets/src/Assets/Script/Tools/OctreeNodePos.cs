/*
 * Names eight node positions, clockwise from top, stored as bytes, with max at 8.
 */
namespace Assets.Script.Tools
{
    public enum OctreeNodePos : byte
    {
        top, rtop, right, rbottom,
        bottom, lbottom, left, ltop,
        max,
    }
}
