/*
 * The scene logics' received messages: they wait in one queue that the logics share; each frame the
 * logic that is not Loading takes them in order through HandleMsgImpl(msg, ref handled, ref breaked),
 * stopping where one breaks (it changes the scene: the next logic goes on with the rest), then runs
 * UpdateAfter.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;

namespace Assets.Script.Logic.Models
{
    public partial class LogicModel : LogicModelBase<LogicModel>
    {
        static readonly Queue<IS2C_Msg> mRecvMsgs = new Queue<IS2C_Msg>();

        protected TcpIPPacketQueue mNetPacket;

        /// <summary>
        /// 场景(或资源)载入中, 收到的消息先留着
        /// </summary>
        public bool Loading = true;

        protected override bool HandleMsgImpl(IS2C_Msg msg)
        {
            //同一消息交给各个逻辑时只留一份
            if (!mRecvMsgs.Contains(msg))
            {
                mRecvMsgs.Enqueue(msg);
            }
            return true;
        }

        public override void UpdateImpl()
        {
            while (!Loading && !mLeaveScene && mRecvMsgs.Count > 0)
            {
                var msg = mRecvMsgs.Dequeue();
                bool handled = false;
                bool breaked = false;
                HandleMsgImpl(msg, ref handled, ref breaked);
                if (!handled)
                {
                    Debug.LogWarning("未处理的消息:" + ((接收消息类型)msg.MessageID).ToString() + ", 当前逻辑:" + this.ToString());
                }
                if (breaked)
                {
                    break;
                }
            }
            UpdateAfter();
        }

        protected virtual bool HandleMsgImpl(IS2C_Msg msg, ref bool handled, ref bool breaked)
        {
            return false;
        }

        protected virtual void UpdateAfter()
        {
        }
    }
}
