/*
 * 竞技场报名的模式, C2S_ArenaSignup/S2C_ArenaSignup 按数值收发: 取消为0, 报名为1.
 */
namespace Assets.Script.Network.Messages
{
    public enum ArenaSignup
    {
        Stop,
        Start,
    }
}
