/*
 * 商店的类型.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 商城 is 0, 竞技场 is 1 and 亲密度 is 2, so max, at 3, counts the types.
    /// </summary>
    public enum 商店类型
    {
        商城,
        竞技场,
        亲密度,
        max
    }
}
