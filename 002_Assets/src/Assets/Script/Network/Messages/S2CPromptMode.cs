/*
 * 服务器提示信息的方式, 按数值收到.
 */
namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// Seven modes are numbered from 提示 = 0 to 滚动公告 = 6, without a max member.
    /// </summary>
    public enum S2CPromptMode
    {
        提示,
        系统信息,
        错误信息,
        调试信息,
        MSGBOX_聊天框,
        电视公告,
        滚动公告
    }
}
