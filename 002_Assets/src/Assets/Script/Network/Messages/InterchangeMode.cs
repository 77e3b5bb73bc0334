/*
 * 切磋反馈, C2S_InterchangeResult 按数值发送: 拒绝为0, 接受为1.
 */
namespace Assets.Script.Network.Messages
{
    public enum InterchangeMode
    {
        Rejected,
        Accepted,
    }
}
