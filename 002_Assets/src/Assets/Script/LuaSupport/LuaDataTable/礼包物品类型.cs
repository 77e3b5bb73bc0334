/*
 * 礼包物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// It declares no members, so every value of this type stays unnamed.
    /// </summary>
    public enum 礼包物品类型
    {
    }
}
