// file:	Script\Common\Text\NpcFunType.cs
// summary:	Implements the npc fun type class
namespace Assets.Script.Text
{
    /// <summary>
    /// Values run from 0 to 6, then 任务对话 jumps to 20, which makes max 21.
    /// </summary>
    public enum Npc功能类型
    {
        杂货铺,
        黑市,
        天命商店,
        寄卖,
        镶嵌工匠,
        装备加工,
        结婚,
        任务对话 = 20,
        max,
    }
}
