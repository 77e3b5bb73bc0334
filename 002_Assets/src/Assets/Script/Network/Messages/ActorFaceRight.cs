/*
 * 角色朝向, S2C_CharacterAttack 按数值接收: 朝左为0, 朝右为1.
 */
namespace Assets.Script.Network.Messages
{
    public enum ActorFaceRight
    {
        Left,
        Right,
    }
}
