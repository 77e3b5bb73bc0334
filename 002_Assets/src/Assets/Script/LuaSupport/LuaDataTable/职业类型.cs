/*
 * 角色职业: 无职业为-1, 创建角色界面按开关序号(从0起)取职业, 所有用于物品的职业限制.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 职业类型
    {
        无职业 = -1,
        /// <summary>
        /// Counting resumes after -1, so 孙悟空 is 0, 嫦娥 is 2 and max is 4.
        /// </summary>
        孙悟空,
        猪八戒,
        嫦娥,
        所有,
        max
    }
}
