/*
 * Reports a disconnection caused by an exception, with its message text.
 */
namespace ZYSocket.ClientA
{
    public delegate void ExceptionDisconnection(string message);
}
