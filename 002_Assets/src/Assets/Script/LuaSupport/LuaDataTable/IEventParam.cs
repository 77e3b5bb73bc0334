/*
 * One completion condition of a task or vitality event: its event type, the times done and
 * needed, the text shown for it, and the id and parameter it names (-1 when none).
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public interface IEventParam
    {
        事件类型 Type { get; }
        int Times { get; }
        int MaxTimes { get; }
        string Text { get; }
        bool Completed { get; }
        int ID { get; }
        int Param { get; }
    }
}
