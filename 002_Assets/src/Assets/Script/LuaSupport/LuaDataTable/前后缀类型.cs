/*
 * 前后缀表中前后缀的类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 前后缀类型
    {
        /// <summary>
        /// The only member, value 0; no types come before it.
        /// </summary>
        max
    }
}
