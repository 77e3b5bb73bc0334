/*
 * 可镶嵌的物品类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 宝石 is 0 and 咒文 is 1, and max, at 2, counts the kinds.
    /// </summary>
    public enum 镶嵌物品类型
    {
        宝石,
        咒文,
        max
    }
}
