/*
 * Numbers three UI template kinds as 901 to 903, so max is 904.
 */
namespace Assets.Script.UIHlp
{
    public enum UI模板类型
    {
        聊天框模板 = 901,
        物品栏模板,
        提示信息模板,
        max,
    }
}
