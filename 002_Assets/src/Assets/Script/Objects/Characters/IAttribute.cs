namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// 场景中带属性的角色（玩家、怪物、NPC）的共同标记
    /// </summary>
    public interface IAttribute
    {
    }
}
