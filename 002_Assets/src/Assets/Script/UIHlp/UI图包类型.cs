/*
 * Numbers the UI atlas packets from 1, with 未设置 as 0; max is 1001, the end of the range that
 * U3DSprite.UnloadAtlas accepts.
 */
namespace Assets.Script.UIHlp
{
    public enum UI图包类型
    {
        未设置 = 0,
        UI_主界面通用,
        公用图标图包1,
        公用数字图包1,
        物品图标图包1,
        D_jiugongge,
        D_zhuangbei,
        称号,
        vipdengji,
        装备边框特效,
        max = 1001,
    }
}
