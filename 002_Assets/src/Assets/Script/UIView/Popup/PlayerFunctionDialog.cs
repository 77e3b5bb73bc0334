/*
 * Shows a menu of actions on another player and is opened with that player's ID and name. SetParam
 * closes the chat main view if it is open, then enables or hides buttons from the scene type and
 * from the target's current state. Each handler uses the stored ID and name to send a network
 * request or open another view, then closes the dialog. A handler that refuses shows an error
 * popup and leaves the dialog open.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Society;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// 玩家功能选择框
    /// </summary>
    public class PlayerFunctionDialog : TouchWaitTouchedDialog
    {
        public UIButton 查看;
        public UIButton 加好友;
        public UIButton 发邮件;
        public UIButton 私聊;
        public UIButton 切磋;
        public UIButton 擂台;

        /// <summary>
        /// Stays empty until SetParam receives two arguments, and every handler uses whatever value
        /// is stored.
        /// </summary>
        string mPlayerID = string.Empty;
        string mPlayerName = string.Empty;

        protected override void SetParam(params object[] ps)
        {
            // With any other argument count, the title, ID and name keep their earlier values.
            if (ps.Length == 2)
            {
                mPlayerID = ps[0] as string;
                mPlayerName = ps[1] as string;

                标题.text = mPlayerName;
            }

            // Despite its name, this flag also controls 查看.
            bool bDisableMail = false;

            //如果是副本房间内不能查看玩家信息
            InSceneLogicModel model = InSceneLogicModel.Inst;
            // Disabled while a copy-scene room view exists or when the scene is not 主城.
            bDisableMail |= null != UISingleViewFadePanel<CopySceneRoomView>.Inst;
            //如果不是主城中的话也不能看
            bDisableMail |= model.SceneType != 场景类型.主城;

            if (null != UISingleViewFadePanel<ChatMainView>.Inst)
            {
                //由于聊天界面导致的
                UISingleViewFadePanel<ChatMainView>.Inst.OnClose();
            }
            if (!bDisableMail)
            {
                查看.isEnabled = 发邮件.isEnabled = true;
            }
            else
            {
                查看.isEnabled = 发邮件.isEnabled = false;
            }

            // This runs after the scene rule, and 查看 stays disabled wherever that rule disabled it.
            Player part = AutoSingleT<PlayerManager>.Inst.FindPlayer(mPlayerID);
            if (null != part)
            {
                bool work = part.InOfflineWorks;
                查看.isEnabled = !work && !bDisableMail;
                加好友.isEnabled = 私聊.isEnabled = 切磋.isEnabled = !work;
                // 擂台 is shown only when the target is found and is in the Ring state.
                擂台.gameObject.SetActive(part.InState(ActorState.Ring));
            }
            else
            {
                擂台.gameObject.SetActive(false);
            }
        }

        void OnViewInfo()
        {
            AutoSingleT<SharedPlayerInfo>.Inst.RequestPlayerInfo(mPlayerID);
            OnClose();
        }

        void OnAddFirend()
        {
            // A null result means the target is not yet a 好友, so an invite is sent; otherwise an
            // error popup is shown.
            FriendInfo friend = AutoSingleT<SharedFriendInfo>.Inst[好友类型.好友, mPlayerID];
            if (null == friend)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_InviteFriend.Create(mPlayerID, mPlayerName));
            }
            else
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.添加好友.ToString(), SharedShowStrings.玩家 + mPlayerName + SharedShowStrings.已是你的好友);
            }
            OnClose();
        }

        void OnSendMail()
        {
            int limitLvl = ConstLuaTable.Inst.IntValue(ConstName.WRITE_MAIL_LEVEL);
            // Below the level limit, an error popup is shown and the dialog stays open.
            if (LocalPlayer.Inst.Lvl < limitLvl)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.等级需要达到.ToString() + limitLvl + SharedShowStrings.级才能发送邮件);
                return;
            }
            MailView mail = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
            mail.OnChangeToSendMail(mPlayerID, mPlayerName);
            OnClose();
        }

        void OnDragToBlack()
        {
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_DragToBlack.Create(mPlayerID));
            OnClose();
        }

        void OnPrivateChat()
        {
            ChatMainView cmv = SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
            // Opens the chat view on a private chat with this player, with an empty third
            // argument.
            cmv.DoPravityChat(mPlayerID, mPlayerName, string.Empty);
            OnClose();
        }

        void OnInterchange()
        {
            //判断自己有没有处于擂台状态
            if (LocalPlayer.Inst.InRingState)
            {
                return;
            }
            Player part = AutoSingleT<PlayerManager>.Inst.FindPlayer(mPlayerID);
            // A target that cannot be found still gets the request; only a known target in the
            // Ring state is blocked.
            if (null != part)
            {
                if (part.InState(ActorState.Ring))
                {
                    PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.对方正处于摆擂状态 + "，" + SharedShowStrings.不可进行此操作 + "！");
                    return;
                }
            }
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Interchange.Create(mPlayerID));
            OnClose();
        }

        void OnViewRing()
        {
            Player part = AutoSingleT<PlayerManager>.Inst.FindPlayer(mPlayerID);
            // A target that cannot be found is reported as having cancelled the ring.
            if (null == part)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.对方已经取消摆擂 + "。");
                return;
            }
            RingRoomView rrv = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面);
            rrv.BindPlayer(part);
            OnClose();
        }
    }
}
