/*
 * Lists the page parse kinds; task is the only one, so max is 1.
 */
namespace Assets.Script.Tools
{
    public enum 页面解析类型
    {
        任务,
        max,
    }
}
