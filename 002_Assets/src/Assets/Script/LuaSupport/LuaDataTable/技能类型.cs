/*
 * 技能的类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 主动 is 0, 被动 is 1 and 所有 is 2, and max, at 3, is one past them.
    /// </summary>
    public enum 技能类型
    {
        主动,
        被动,
        所有,
        max
    }
}
