/*
 * 野外挂机的模式, C2S_LocalPlayerHosting/S2C_LocalPlayerHosting 按数值收发: 停止为0, 启动为1.
 */
namespace Assets.Script.Network.Messages
{
    public enum HostingMode
    {
        Stop,
        Start,
    }
}
