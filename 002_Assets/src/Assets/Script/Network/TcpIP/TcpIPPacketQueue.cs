/*
 * Runs the network's part of each game frame: turns the packets that the socket's thread queued
 * into messages through Packet.CreateS2CPacket, has TcpIPNetwork hand them to the registered
 * logic, and keeps the heartbeat going once SendHeart has started it (the next heartbeat goes
 * HeartInterval seconds after the server answered the last one).
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;

namespace Assets.Script.Network.TcpIP
{
    public class TcpIPPacketQueue : MonoBehaviour
    {
        public const float HeartInterval = 10f;     // 心跳间隔(秒)

        static TcpIPPacketQueue mInst;
        static readonly Queue<byte[]> mRecvPacketQueue = new Queue<byte[]>();
        static bool mHeartStarted;      // 已开始心跳
        static bool mWaitHeart;         // 等待服务器回应心跳
        static float mLastRecvHeart;    // 上次收到心跳的时间

        public static TcpIPPacketQueue Inst
        {
            get
            {
                if (null == mInst)
                {
                    GameObject go = new GameObject("TcpIPPacketQueue");
                    DontDestroyOnLoad(go);
                    mInst = go.AddComponent<TcpIPPacketQueue>();
                }
                return mInst;
            }
        }

        /// <summary>
        /// 收到的完整包体(压缩标志+消息ID+字段)
        /// </summary>
        public static Queue<byte[]> RecvPacketQueue
        {
            get { return mRecvPacketQueue; }
        }

        public static void EnqueueRecv(byte[] packet)
        {
            lock (mRecvPacketQueue)
                mRecvPacketQueue.Enqueue(packet);
        }

        public static void SendHeart()
        {
            mHeartStarted = true;
            mWaitHeart = true;
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_HeartTicker>.Create());
        }

        public static void RecvHeart()
        {
            mWaitHeart = false;
            mLastRecvHeart = Time.time;
        }

        void Update()
        {
            while (true)
            {
                byte[] packet;
                lock (mRecvPacketQueue)
                {
                    if (mRecvPacketQueue.Count == 0)
                        break;
                    packet = mRecvPacketQueue.Dequeue();
                }
                Packet.CreateS2CPacket(new MemoryStream(packet));
            }

            TcpIPNetwork network = AutoSingleT<TcpIPNetwork>.Inst;
            network.DispatchMessages();

            if (mHeartStarted && !mWaitHeart && network.Connected && Time.time - mLastRecvHeart >= HeartInterval)
                SendHeart();
        }

        void OnDestroy()
        {
            mHeartStarted = false;
        }
    }
}
