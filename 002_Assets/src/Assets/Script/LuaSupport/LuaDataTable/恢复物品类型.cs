/*
 * 恢复物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// No members are named, so every value of this type is unnamed.
    /// </summary>
    public enum 恢复物品类型
    {
    }
}
