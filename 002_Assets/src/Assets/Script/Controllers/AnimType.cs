/*
 * 模型动作的类型.
 */
namespace Assets.Script.Controllers
{
    public enum AnimType
    {
        待机1,
        跑1,
        跳1,
        被击2,
        攻击1,
        攻击2,
        攻击3,
        空中攻击1,
        技能1,
        技能2,
        技能3,
        max
    }
}
