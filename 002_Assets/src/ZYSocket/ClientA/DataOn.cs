/*
 * Hands received data to a handler as a single byte array.
 */
namespace ZYSocket.ClientA
{
    public delegate void DataOn(byte[] Data);
}
