/*
 * 宝石物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// It has no named members, so even its default value, 0, is unnamed.
    /// </summary>
    public enum 宝石物品类型
    {
    }
}
