/*
 * 前后缀的品质.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 前后缀品质
    {
        白,
        绿,
        蓝,
        紫,
        红,
        金,
        /// <summary>
        /// Value 6, one past 金 (5); 白 is 0.
        /// </summary>
        max
    }
}
