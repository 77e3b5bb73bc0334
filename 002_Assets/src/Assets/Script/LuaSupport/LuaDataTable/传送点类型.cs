/*
 * 地图传送点的类型(地图文件中按数值存放).
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 传送点类型
    {
        副本入口,
        副本内,
        /// <summary>
        /// Value 2, after 副本入口 (0) and 副本内 (1).
        /// </summary>
        max
    }
}
