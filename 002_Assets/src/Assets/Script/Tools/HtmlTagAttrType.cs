/*
 * Lists nineteen attribute kinds, ID through PUSH as 0 to 18, with max at 19.
 */
namespace Assets.Script.Tools
{
    public enum HtmlTagAttrType
    {
        ID,
        PROP,
        INDEX,
        EXCHANGE1,
        EXCHANGE2,
        HREF,
        ENABLE,
        SIZE,
        COLOR,
        EFFECT,
        HOR,
        VER,
        SEGMENT,
        SIZE_W,
        SIZE_H,
        POS_X,
        POS_Y,
        LINK,
        PUSH,
        max
    }
}
