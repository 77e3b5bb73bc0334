/*
 * One event of a fight message (S2C_FightingEvent): its kind and the actor it happens to.
 */
namespace Assets.Script.Network.Messages
{
    public interface IFightEvent
    {
        战斗事件 eType { get; }

        string ActorID { get; }
    }
}
