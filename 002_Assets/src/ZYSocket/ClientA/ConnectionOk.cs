/*
 * Reports the message from a connection attempt and whether the connection succeeded.
 */
namespace ZYSocket.ClientA
{
    public delegate void ConnectionOk(string message, bool IsConn);
}
