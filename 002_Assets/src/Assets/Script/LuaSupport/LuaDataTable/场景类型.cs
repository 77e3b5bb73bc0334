/*
 * 场景的类型; 主城、玩家城与非战斗场景都指城镇.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public enum 场景类型
    {
        城镇,
        主城 = 城镇,
        玩家城 = 城镇,
        非战斗场景 = 城镇,
        /// <summary>
        /// Counting resumes after the aliases' shared 0, so 副本 is 1, 天降财神 is 6 and max is 7.
        /// </summary>
        副本,
        竞技场,
        切磋,
        擂台,
        无尽挑战,
        天降财神,
        max
    }
}
