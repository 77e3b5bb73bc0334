/*
 * 地图中场景绑点的类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// This enum declares only max, which is 0, so it counts no kinds.
    /// </summary>
    public enum 场景绑点类型
    {
        max
    }
}
