// Stand-in for ZYSocket's client socket (ZYSocket.ClientA.SocketClient), over System.Net.Sockets.
using System;
using System.Net.Sockets;
using System.Threading;

namespace ZYSocket.ClientA
{
    /// <summary>
    /// Connects to a TCP server, sends bytes, and receives on its own thread: each chunk read is
    /// raised through DataOn; a connection lost by the other side or by an error is raised through
    /// Disconnection (not when Close was called).
    /// </summary>
    public class SocketClient
    {
        Socket mSocket;
        volatile bool mClosed;

        public event ConnectionOk ConnectionOk;
        public event DataOn DataOn;
        public event ExceptionDisconnection Disconnection;

        public bool Connect(string host, int port)
        {
            try
            {
                mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                mSocket.NoDelay = true;
                mSocket.Connect(host, port);
            }
            catch (SocketException e)
            {
                mSocket.Close();
                if (null != ConnectionOk) ConnectionOk(e.Message, false);
                return false;
            }
            if (null != ConnectionOk) ConnectionOk(host + ":" + port, true);
            new Thread(ReadLoop) { IsBackground = true, Name = "SocketClient" }.Start();
            return true;
        }

        void ReadLoop()
        {
            byte[] buff = new byte[8192];
            string reason = "connection closed by the server";
            try
            {
                int n;
                while ((n = mSocket.Receive(buff)) > 0)
                {
                    byte[] data = new byte[n];
                    Buffer.BlockCopy(buff, 0, data, 0, n);
                    if (null != DataOn) DataOn(data);
                }
            }
            catch (Exception e)
            {
                reason = e.Message;
            }
            if (!mClosed && null != Disconnection) Disconnection(reason);
        }

        public bool Send(byte[] data)
        {
            try
            {
                mSocket.Send(data);
                return true;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return false;
            }
        }

        public void Close()
        {
            mClosed = true;
            try { mSocket.Shutdown(SocketShutdown.Both); }
            catch (SocketException) { }
            mSocket.Close();
        }
    }
}
