/*
 * Handles the character creation screen. Selecting a job records it with its controller and queues
 * seven attack and skill animations, which the update loop plays one by one whenever the model is
 * back in 待机1. Creating a character sends the name, the selected job and the stored login info to
 * the game server, connecting first if needed. Going back closes the connection and returns to the
 * character list, and incoming messages are passed to HandleCharaListMsgs.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Controllers;
using Assets.Script.Objects.Characters;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Logic.Models
{
    class 场景03_模块_创建角色:LogicModelBase<场景03_模块_创建角色>
    {
        public UIInput 名字输入框;

        /// <summary>
        /// -1 means no job is selected; DeSelected sets it back to this value.
        /// </summary>
        int mSelectedJobID=-1;
        H2DCharacterController mController;
        AnimType[] mSelectedPlayAnims=new AnimType[] {
            AnimType.攻击1,
            AnimType.攻击2,
            AnimType.攻击3,
            AnimType.空中攻击1,
            AnimType.技能1,
            AnimType.技能2,
            AnimType.技能3
        };
        List<AnimType> mNowPlayAnimList=new List<AnimType>();
        float mWaitNextAnimTimer;

        protected override bool InitImpl()
        {
            CanRecvMessageList = new 接收消息类型[] {
                接收消息类型.角色列表,
                接收消息类型.切换场景,
                接收消息类型.更新消耗性数值,
                接收消息类型.更新战斗属性,
                接收消息类型.刷新背包,
                接收消息类型.更新技能信息,
                接收消息类型.副本进度信息,
                接收消息类型.提示信息,
            };

            return true;
        }

        void OnRandomName()
        {
            名字输入框.value = "姓0000名0000";
        }

        void OnBack()
        {
            AutoSingleT<TcpIPNetwork>.Inst.Close(true);
            ChangeScene(SceneLuaTable.Inst[(int)场景枚举.角色列表].Name,false);
        }

        void OnCreateChara()
        {
            // Because of short-circuiting, a connection to the selected server is attempted only
            // when not already connected. A failed attempt shows an error and sends nothing.
            if (!AutoSingleT<TcpIPNetwork>.Inst.Connected && !AutoSingleT<TcpIPNetwork>.Inst.ConnectGameServer(SingletonT<SharedServerList>.Inst.Selected.serverIp,SingletonT<SharedServerList>.Inst.Selected.serverPort))
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.连接游戏服务器失败);
                return;
            }
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                C2S_Msg_LockScreen<C2S_CreateChara>.Create(
                    名字输入框.value,
                    mSelectedJobID,
                    SingletonT<SharedLoginGameKeys>.Inst.LoginInfo
                    ));
        }

        protected override bool HandleMsgImpl(IS2C_Msg msg)
        {
            if (!HandleCharaListMsgs(msg,this))
                return false;

            return true;
        }

        public override void UpdateImpl()
        {
            // The Unity object check is false for a null or destroyed controller. Animations
            // advance only while it idles in 待机1, so each queued animation starts only after the
            // model has returned to that state.
            if (mController && mNowPlayAnimList.Count > 0 && mController.NowAnimType==AnimType.待机1)
            {
                // The first idle frame plays the next animation at once and resets a 1-second
                // wait. Later idle frames count it down, so at 0.02 s per frame about 50 idle
                // frames pass before the next one.
                if (mWaitNextAnimTimer <= 0) {
                    mWaitNextAnimTimer = 1.0f;
                    mController.ThisAnim.ChangeAnim(mNowPlayAnimList[0],false);
                    mNowPlayAnimList.RemoveAt(0);
                } else {
                    mWaitNextAnimTimer -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 选中角色
        /// </summary>
        /// <param name="jobID"></param>
        public void Selected(int jobID,H2DCharacterController ctrl)
        {
            mSelectedJobID = jobID;
            mController = ctrl;
            // Refills the queue only when it is empty, so selecting again mid-sequence keeps the
            // remaining animations instead of restarting them.
            if (mNowPlayAnimList.Count <= 0)
                mNowPlayAnimList.AddRange(mSelectedPlayAnims);
        }

        /// <summary>
        /// 角色取消选中
        /// </summary>
        /// <param name="jobID"></param>
        public void DeSelected(int jobID)
        {
            // A deselect for a job other than the current one is ignored, so it cannot clear a
            // newer selection.
            if (jobID == mSelectedJobID)
            {
                mSelectedJobID = -1;
                mController = null;
                mNowPlayAnimList.Clear();
            }
        }
    }
}
