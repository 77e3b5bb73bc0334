/*
 * 材料物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 装备分解材料 is 0 and 饰品分解材料 is 1, and there is no max member.
    /// </summary>
    public enum 材料物品类型
    {
        装备分解材料,
        饰品分解材料
    }
}
