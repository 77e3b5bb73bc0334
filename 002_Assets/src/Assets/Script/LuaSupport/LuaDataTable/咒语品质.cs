/*
 * 咒语(套装)的品质.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Qualities run from 黑 = 0 to 金 = 6, and max, at 7, counts them.
    /// </summary>
    public enum 咒语品质
    {
        黑,
        白,
        绿,
        蓝,
        紫,
        红,
        金,
        max
    }
}
