/*
 * These are fixed values for two fields of the character-list request: the channel is 1 and the
 * query mode is 0.
 */
namespace Assets.Script.Network.Messages
{
    /// <summary>角色列表请求的首个字段(C2S_GetCharaList.version): 本渠道</summary>
    public enum ChannelID
    {
        ChannelIDSelf = 1,
    }

    /// <summary>角色列表请求的查询方式(C2S_GetCharaList.sdkType)</summary>
    public enum QueryCharaType
    {
        SHOW_ALL = 0,
    }
}
