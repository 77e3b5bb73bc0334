/*
 * 咒文物品的子类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 咒文物品类型
    {
    }
}
