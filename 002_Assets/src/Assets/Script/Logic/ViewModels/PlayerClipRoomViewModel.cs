/*
 * Extends the room seat view with kick, add-friend and not-ready controls. SetData first lets the
 * base class decide whether the seat is shown, then hides both buttons on the local player's own
 * seat and shows add-friend on other seats. The kick button appears only when the local player is
 * at position 0, and its handler sends a change-room message carrying 玩家UI序号.
 */
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;

namespace Assets.Script.Logic.ViewModels
{
    public class PlayerClipRoomViewModel : MansterClipRoomViewModel
    {
        public UIButton 踢出房间按钮;
        public UIButton 加为好友按钮;
        public UILabel 未准备文本;

        private Vector3 mKickBtnPos = Vector3.zero;
        private Vector3 mAddFirendBtnPos = Vector3.zero;
        private bool mBtnPosSaved = false;

        public override bool SetData(CopySceneRoomPlayer data, int myPos)
        {
            // The base returns false for any seat whose mPos is not 0, so the controls below are
            // set only for position 0.
            if (!base.SetData(data, myPos))
            {
                return false;
            }


            if (!mBtnPosSaved)
            {
                mKickBtnPos = 踢出房间按钮.transform.localPosition;
                mAddFirendBtnPos = 加为好友按钮.transform.localPosition;
                mBtnPosSaved = true;
            }


            if (myPos == data.mPos)
            {
                踢出房间按钮.gameObject.SetActive(false);
                加为好友按钮.gameObject.SetActive(false);
            }
            else
            {
                加为好友按钮.gameObject.SetActive(true);

                if (myPos == 0)
                {
                    踢出房间按钮.gameObject.SetActive(true);
                    加为好友按钮.transform.localPosition = mAddFirendBtnPos;
                    EventDelegate.Add(踢出房间按钮.onClick, OnKickOut);
                }
                else
                {
                    踢出房间按钮.gameObject.SetActive(false);
                    // Without the kick button, add-friend moves to the kick button's original
                    // position.
                    加为好友按钮.transform.localPosition = mKickBtnPos;
                }

                EventDelegate.Add(加为好友按钮.onClick, OnAddFirend);
            }

            if (data.Ready)
            {
                未准备文本.gameObject.SetActive(false);
            }
            else
            {
                未准备文本.gameObject.SetActive(true);
            }

            return true;
        }

        void OnKickOut()
        {
            TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长踢出, 玩家UI序号));
        }

        void OnAddFirend()
        { 
            
        }

        /// <summary>
        /// Also runs from the base SetData when data is null, hiding all three controls.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
            踢出房间按钮.gameObject.SetActive(false);
            加为好友按钮.gameObject.SetActive(false);
            未准备文本.gameObject.SetActive(false);
        }
    }
}
