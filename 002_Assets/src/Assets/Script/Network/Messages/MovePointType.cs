/*
 * 寻路类型, 按数值收到.
 */
namespace Assets.Script.Network.Messages
{
    public enum MovePointType
    {
    }
}
