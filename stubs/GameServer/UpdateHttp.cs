// Stands in for the game's update server: answers the login's version file over HTTP on 127.0.0.1 with no update.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>更新服, 在登陆端口+2 (登陆端口为0时由系统分配)</summary>
        public UpdateHttp Update;
    }

    /// <summary>
    /// 更新服: LoginUIView 取 更新服地址 + "Android/" + 版本名 + ".txt";
    /// 版本文件不足5行即无更新(不下载更新包, 直接进入登陆), 这里只回登陆服务器的地址一行
    /// </summary>
    public class UpdateHttp
    {
        readonly Server mServer;
        readonly TcpListener mListener;

        public int Port { get { return ((IPEndPoint)mListener.LocalEndpoint).Port; } }

        /// <summary>
        /// 端口为0时由系统分配
        /// </summary>
        public UpdateHttp(Server server, int port)
        {
            mServer = server;
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = mListener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                try
                {
                    var stream = c.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    string path = request.Length > 1 ? Uri.UnescapeDataString(request[1]) : string.Empty;

                    bool found = request[0] == "GET" && path.StartsWith("/Android/") && path.EndsWith(".txt");
                    byte[] body = Encoding.UTF8.GetBytes(found ? "127.0.0.1:" + mServer.LoginPort + "\r\n" : "Not Found");
                    byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.0 200 OK" : "HTTP/1.0 404 Not Found")
                        + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException) { }
                catch (InvalidOperationException) { }
            }
        }
    }
}
