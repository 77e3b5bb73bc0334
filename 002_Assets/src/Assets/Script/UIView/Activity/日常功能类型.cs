/*
 * Lists the daily panel's functions, cumulative login and activity, then max.
 */
namespace Assets.Script.UIView.Activity
{
    public enum 日常功能类型 { 累计登陆, 活跃度, max }
}
