/*
 * 事件特效相对生物或目标的跟随方式.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Over 0 to 7, even values follow and odd values don't, and max is 8.
    /// </summary>
    public enum 特效跟随方式
    {
        生物原点跟随,
        生物原点不跟随,
        生物随机区域跟随,
        生物随机区域不跟随,
        目标原点跟随,
        目标原点不跟随,
        目标随机区域跟随,
        目标随机区域不跟随,
        max
    }
}
