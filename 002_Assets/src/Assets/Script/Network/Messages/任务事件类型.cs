namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 玩家触发事件(C2S_TackEvent)的类型, 与任务表的事件类型同值
    /// </summary>
    public enum 任务事件类型
    {
        对话 = LuaSupport.LuaDataTable.事件类型.对话NPC,
    }
}
