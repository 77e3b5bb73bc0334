/*
 * 装备说明中属性的分类.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Eight classes run from 基本属性 = 0 to 基础 = 7, and there is no max member.
    /// </summary>
    public enum 装备属性大类
    {
        基本属性,
        前缀,
        后缀,
        套装,
        咒语,
        宝石,
        咒文,
        基础
    }
}
