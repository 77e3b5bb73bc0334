/*
 * A confirmation popup for buying extra entries to a copy scene or activity with gold. SetParam
 * reads the copy-scene flag, the instance ID, the gold cost and an optional room ID. It then
 * switches the description and title, and disables the button when the player's gold is short.
 * OnConfirm sends the purchase and, if a room ID was given, requests entry to that room before
 * closing.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Activity;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class BuyCopySceneTimesDialog : PopupDialogView
    {
        public GameObject 副本描述;
        public GameObject 活动描述;
        public UILabel 需要元宝;
        public UILabel 拥有元宝;
        public UIButton 按钮;

        private int mInstID;
        private string mRoomID = string.Empty;

        protected override void SetParam(params object[] ps)
        {
            // With fewer than three arguments nothing is set up and mInstID keeps its default.
            if (ps.Length >= 3)
            {
                bool isCopyScene = (bool)ps[0];

                mInstID = (int)ps[1];

                int needGold = (int)ps[2];

                if (isCopyScene)
                {
                    活动描述.SetActive(false);
                    副本描述.SetActive(true);
                    标题.text = SharedShowStrings.购买副本次数.ToString();
                }
                else
                {
                    副本描述.SetActive(false);
                    活动描述.SetActive(true);
                    标题.text = SharedShowStrings.购买活动次数.ToString();
                }

                int playerGold = LocalPlayer.Inst.ConsumeInfo.Gold;

                需要元宝.text = needGold.ToString();
                拥有元宝.text = playerGold.ToString();

                // A cost of 50 against 30 gold shows the cost in red and disables the button.
                // Equal amounts are allowed.
                if (playerGold < needGold)
                {
                    需要元宝.color = Color.red;
                    按钮.isEnabled = false;
                }
                else
                {
                    需要元宝.color = Color.white;
                    按钮.isEnabled = true;
                }

                if (ps.Length >= 4)
                {
                    // A fourth argument that is not a string yields null, which OnConfirm treats
                    // the same as no room.
                    this.mRoomID = ps[3] as string;
                }
            }
        }

        protected override void OnConfirm()
        {
            TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_BuyCopySceneTimes>.Create(this.mInstID));

            // The entry request follows the purchase at once, without waiting for the purchase
            // result.
            if(!string.IsNullOrEmpty(this.mRoomID))
            {
                TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(this.mInstID, this.mRoomID, string.Empty));
            }

            this.OnClose();
        }
    }
}
