/*
 * The queue of received messages waiting for the game's frame to hand them to the registered
 * logic. Packet.CreateS2CPacket puts each built message here; the game's own code also puts
 * prompts here. Guarded by a lock, as the socket's thread may enqueue too.
 */
using System.Collections.Generic;
using Assets.Script.Network.Messages;

namespace Assets.Script.Network.TcpIP
{
    public static class TcpIPMessageQueue
    {
        static readonly Queue<IS2C_Msg> mRecvQueue = new Queue<IS2C_Msg>();

        public static void EnqueueRecv(IS2C_Msg msg)
        {
            lock (mRecvQueue)
                mRecvQueue.Enqueue(msg);
        }

        public static IS2C_Msg DequeueRecv()
        {
            lock (mRecvQueue)
                return mRecvQueue.Count > 0 ? mRecvQueue.Dequeue() : null;
        }

        public static void Clear()
        {
            lock (mRecvQueue)
                mRecvQueue.Clear();
        }
    }
}
