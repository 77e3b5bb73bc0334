/*
 * The base of the game's scene logics (LoginLogicModel, InSceneLogicModel): the resource finders
 * (resource name to real file, one per ResourceType), the script index bundles and the shared
 * materials that LogicModelBase loads at start, and the received messages. Messages wait in one
 * queue that the logics share; each frame the logic that is not Loading takes them in order through
 * HandleMsgImpl(msg, ref handled, ref breaked), stopping where one breaks (it changes the scene: the
 * next logic goes on with the rest), then runs UpdateAfter.
 * The start-up progress: OnStartupProg counts each start-up step done (the data-table loader calls
 * it after each table).
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;

namespace Assets.Script.Logic.Models
{
    public partial class LogicModel : LogicModelBase<LogicModel>
    {
        /// <summary>
        /// 场景载入所用的时间(秒), 计时从进入场景前算起
        /// </summary>
        public const float LOADSCENE_TIME = 1f;

        public static Dictionary<byte, Dictionary<string, string>> mResourceFinder = new Dictionary<byte, Dictionary<string, string>>();
        public static Dictionary<byte, AssetBundle> mResourceScriptIndexBundle = new Dictionary<byte, AssetBundle>();
        public static Dictionary<byte, Material> mSharedMaterialList = new Dictionary<byte, Material>();

        public static byte StartupAtlasMaxProg;

        public static int StartupProg { get; private set; }

        public static void OnStartupProg()
        {
            ++StartupProg;
        }

        public static Dictionary<string, string> GetResFinder(ResourceType t)
        {
            Dictionary<string, string> finder;
            return mResourceFinder.TryGetValue((byte)t, out finder) ? finder : null;
        }

        public static string GetResName(ResourceType t, string n)
        {
            var finder = GetResFinder(t);
            string realName;
            if (null != finder && null != n && finder.TryGetValue(n, out realName))
            {
                return realName;
            }
            return string.Empty;
        }

        static readonly Queue<IS2C_Msg> mRecvMsgs = new Queue<IS2C_Msg>();

        protected TcpIPPacketQueue mNetPacket;

        /// <summary>
        /// 场景(或资源)载入中, 收到的消息先留着
        /// </summary>
        protected bool Loading = true;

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
