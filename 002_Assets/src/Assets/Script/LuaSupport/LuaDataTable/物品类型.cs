/*
 * 物品大类.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Nine categories run from 装备 = 0 to 垃圾 = 8, and max is 9.
    /// </summary>
    public enum 物品类型
    {
        装备,
        前后缀,
        材料,
        恢复,
        礼包,
        咒文,
        宝石,
        任务,
        垃圾,
        max
    }
}
