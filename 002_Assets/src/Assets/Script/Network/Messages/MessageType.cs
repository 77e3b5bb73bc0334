/*
 * Message IDs that some messages name through this enum instead of 发送消息类型/接收消息类型; each
 * keeps the number of its counterpart there: C2SChangeScene is 发送消息类型.切换场景, C2SPlayerCoast
 * is 接收消息类型.更新消耗性数值 (the player's consume info, sent after a scene change), S2CPrompt is
 * 接收消息类型.提示信息.
 */
namespace Assets.Script.Network.Messages
{
    public enum MessageType
    {
        C2SChangeScene = 306,
        C2SPlayerCoast = 308,
        S2CPrompt = 10000,
    }
}
