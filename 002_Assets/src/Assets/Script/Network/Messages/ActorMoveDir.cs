/*
 * 角色移动方向, 同步消息按数值收发.
 */
namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// stop is 0, left is 1 and right is 2, and max, at 3, is one past them.
    /// </summary>
    public enum ActorMoveDir
    {
        stop,
        left,
        right,
        max
    }
}
