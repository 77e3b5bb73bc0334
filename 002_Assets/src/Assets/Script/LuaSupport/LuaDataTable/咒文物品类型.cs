/*
 * 咒文物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 咒文物品类型
    {
        Base,       // 基础咒文，需凑足数量兑换
        /// <summary>
        /// An alias with the same value 0 as Base, so 亲密度 after it is 1.
        /// </summary>
        咒文材料0 = Base,
        亲密度,     // 亲密度咒文，赠送所需
    }
}
