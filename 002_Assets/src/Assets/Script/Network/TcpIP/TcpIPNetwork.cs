/*
 * The game's connection to the login server or the game server. Bytes that arrive are split into
 * packets on the socket's thread and queued; on the game's frame TcpIPPacketQueue builds them into
 * messages and DispatchMessages hands each to every registered logic. Sending a
 * C2S_Msg_LockScreen request locks the screen (ScreenLockedView's recv_msg lock) until the message
 * with its UnLockedID comes, UnLockNetMsgScreenLocked is called or the connection drops. A game
 * server connection that drops reaches the logic as the error prompt 与服务器断开连接; the login
 * server closes its connection after answering, which the login logic waits for through Connected.
 */
using System.Collections.Generic;
using UnityEngine;
using ZYSocket.ClientA;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP.IO.Reader;
using Assets.Script.Network.TcpIP.IO.Writer;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView;

namespace Assets.Script.Network.TcpIP
{
    public class TcpIPNetwork : AutoSingleT<TcpIPNetwork>
    {
        SocketClient mClient;
        volatile bool mConnected;
        bool mGameServer;       // 连接的是游戏服务器
        const float LockedTimeout = 15f;    // 锁屏超时(秒)
        int mLockedID = -1;     // 锁屏等待的消息ID
        readonly List<ILogicModel> mRecvDelegates = new List<ILogicModel>();

        public bool Connected
        {
            get { return mConnected; }
        }

        /// <summary>
        /// 正在等待锁屏消息的回应
        /// </summary>
        public bool NetMsgScreenLocked
        {
            get { return mLockedID != -1; }
        }

        public bool ConnectLoginServer(string host, int port)
        {
            return Connect(host, port, false);
        }

        public bool ConnectGameServer(string host, int port)
        {
            return Connect(host, port, true);
        }

        bool Connect(string host, int port, bool gameServer)
        {
            Close(false);
            mGameServer = gameServer;

            SocketClient client = new SocketClient();
            PacketReader reader = new PacketReader();
            client.ConnectionOk += (message, isConn) =>
            {
                mConnected = isConn;
                Debug.Log((isConn ? "连接服务器成功:" : "连接服务器失败:") + message);
            };
            client.DataOn += data =>
            {
                foreach (byte[] packet in reader.Feed(data))
                    TcpIPPacketQueue.EnqueueRecv(packet);
            };
            client.Disconnection += message => OnDisconnection(client, message);
            mClient = client;
            return client.Connect(host, port);
        }

        void OnDisconnection(SocketClient client, string message)
        {
            if (client != mClient)
                return;
            mConnected = false;
            Debug.LogWarning("与服务器断开连接:" + message);
            if (mGameServer)
                TcpIPMessageQueue.EnqueueRecv(S2C_Prompt.Builder(S2CPromptMode.错误信息, SharedShowStrings.与服务器断开连接.ToString()));
        }

        public void SendMessage(C2S_Msg msg)
        {
            if (!mConnected)
            {
                Debug.LogWarning("未连接服务器，消息未发送:" + msg.MessageID);
                return;
            }
            if (msg.UnLockedID != -1)
            {
                mLockedID = msg.UnLockedID;
                ScreenLockedView.Lock(ScreenLockedType.recv_msg, LockedTimeout);
            }
            mClient.Send(PacketWriter.Write(msg));
        }

        /// <param name="clearRecv">同时清空未处理的接收队列</param>
        public void Close(bool clearRecv = true)
        {
            SocketClient client = mClient;
            mClient = null;
            mConnected = false;
            UnLockNetMsgScreenLocked();
            if (null != client)
                client.Close();
            if (clearRecv)
            {
                lock (TcpIPPacketQueue.RecvPacketQueue)
                    TcpIPPacketQueue.RecvPacketQueue.Clear();
                TcpIPMessageQueue.Clear();
            }
        }

        public void RegisterRecvDelegate(ILogicModel logic)
        {
            if (!mRecvDelegates.Contains(logic))
                mRecvDelegates.Add(logic);
        }

        public void UnRegisterRecvDelegate(ILogicModel logic)
        {
            mRecvDelegates.Remove(logic);
        }

        public void UnLockNetMsgScreenLocked()
        {
            mLockedID = -1;
            ScreenLockedView.Unlock(ScreenLockedType.recv_msg);
        }

        /// <summary>
        /// 在游戏帧中把收到的消息交给注册的逻辑
        /// </summary>
        public void DispatchMessages()
        {
            IS2C_Msg msg;
            while (null != (msg = TcpIPMessageQueue.DequeueRecv()))
            {
                if (msg.MessageID == mLockedID)
                    UnLockNetMsgScreenLocked();
                foreach (ILogicModel logic in mRecvDelegates.ToArray())
                    logic.HandleMessage(msg);
            }

            // after the messages: a drop's prompt, once handed on, always finds the drop's lock gone too
            if (!mConnected && NetMsgScreenLocked)
                UnLockNetMsgScreenLocked();
        }
    }
}
