/*
 * 属性值的显示方式.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 百分比 is 0, and max, at 1, counts that single display way.
    /// </summary>
    public enum 属性值显示类型
    {
        百分比,
        max
    }
}
