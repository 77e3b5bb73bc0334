/*
 * 前后缀物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// It has no named members; its default value is 0.
    /// </summary>
    public enum 前后缀物品类型
    {
    }
}
