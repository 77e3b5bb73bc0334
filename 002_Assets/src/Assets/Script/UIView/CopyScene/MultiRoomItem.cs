/*
 * Room-member row widgets. MultiRoomMansterItem fills name, level and mFv labels from a
 * CopySceneRoomPlayer, hides the friend button on the viewer's own row, and sends a friend invite
 * by the stored name. MultiRoomPlayerItem extends it with a kick button and a not-ready marker,
 * and swaps the friend button into the kick button's place when the viewer is not at position 0.
 * In both, SetData clears the row and returns false on null data.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects;
using UnityEngine;

namespace Assets.Script.UIView.CopyScene
{
    public class MultiRoomMansterItem : MonoBehaviour
    {
        public delegate void EventHandler(Assets.Script.Shared.CopySceneRoom room);

        public UILabel 玩家名字;
        public UILabel 玩家等级;
        public UILabel 玩家战斗力;
        public UIButton 加为好友按钮;
        /// <summary>
        /// Sent as the target slot in OnKickOut's 队长踢出 request; it defaults to -1.
        /// </summary>
        public System.Int32 玩家UI序号 = -1;

        protected System.String mPlayerName = System.String.Empty;

        public virtual System.Boolean SetData(Assets.Script.Shared.CopySceneRoomPlayer data, System.Int32 myPos)
        {
            if (null == data)
            {
                Clear();
                return false;
            }

            if (data.mPos == myPos)
            {
                加为好友按钮.gameObject.SetActive(false);
            }
            else
            {
                加为好友按钮.gameObject.SetActive(true);
            }
            // Kept for OnAddFirend, which sends the invite by this name with an empty first
            // argument.
            mPlayerName = data.mName;
            玩家名字.gameObject.SetActive(true);
            玩家战斗力.gameObject.SetActive(true);
            玩家名字.text = data.mName;
            玩家等级.text = data.mLv.ToString();
            玩家战斗力.text = data.mFv.ToString();
            return true;
        }
        void OnAddFirend()
        {
            Assets.Script.Tools.AutoSingleT<Assets.Script.Network.TcpIP.TcpIPNetwork>.Inst.SendMessage(
              Assets.Script.Network.Messages.C2S_Msg_NoLock<Assets.Script.Network.Messages.C2S_InviteFriend>.Create(System.String.Empty, mPlayerName));
        }

        protected virtual void Clear()
        {
            玩家名字.gameObject.SetActive(false);
            玩家战斗力.gameObject.SetActive(false);
        }
    }

    public class MultiRoomPlayerItem : MultiRoomMansterItem
    {
        public UIButton 踢出房间按钮;
        public UnityEngine.GameObject 未准备;

        Vector3 mKickBtnPos = Vector3.zero;
        Vector3 mAddFirendBtnPos = Vector3.zero;
        System.Boolean mBtnPosSaved = false;
        
        public override bool SetData(Assets.Script.Shared.CopySceneRoomPlayer data, System.Int32 myPos)
        {
            if (!base.SetData(data, myPos))
            {
                return false;
            }
            // The original button positions are captured on the first non-null SetData, before any
            // swap, so later rows can restore or swap them reliably.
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
                // Only a viewer at position 0 gets the kick button (its request uses 队长踢出). Any
                // other viewer has the friend button moved into the kick button's slot, so no gap
                // is left.
                if (0 == myPos)
                {
                    踢出房间按钮.gameObject.SetActive(true);
                    加为好友按钮.transform.localPosition = mAddFirendBtnPos;
                }
                else
                {
                    踢出房间按钮.gameObject.SetActive(false);
                    加为好友按钮.transform.localPosition = mKickBtnPos; 
                }
            }

            if (data.Ready)
            {
                未准备.SetActive(false);
            }
            else
            {
                未准备.SetActive(true);
            }
            return true;
        }
        void OnKickOut()
        {
            Assets.Script.Tools.AutoSingleT<Assets.Script.Network.TcpIP.TcpIPNetwork>.Inst.SendMessage(
                Assets.Script.Network.Messages.C2S_Msg_NoLock<Assets.Script.Network.Messages.C2S_ChangeRoomParam>.Create(Assets.Script.Shared.房间参数类型.队长踢出, 玩家UI序号));
        }
        /// <summary>
        /// Hides the buttons and the marker as well; the base version hides only the name and mFv
        /// labels, so the level label keeps its last text.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
            踢出房间按钮.gameObject.SetActive(false);
            加为好友按钮.gameObject.SetActive(false);
            未准备.SetActive(false);
        }
    }
}
