/*
 * 技能加成表中技能的改变类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Only max is declared, at 0, so no change types are listed.
    /// </summary>
    public enum 技能改变类型
    {
        max
    }
}
