/*
 * Shows the revive prompt after the local player dies, offering a paid revive or leaving the copy
 * scene. InitView registers the static Inst, lifts the chat button above this popup and plays a
 * hit animation. SetParam works out the item cost and gold cost for the current death count and
 * enables the revive button accordingly. Confirming sends a revive request and closes through
 * OnForceClose. A plain OnClose instead sends a leave-copy-scene request, and both close paths
 * restore the chat button layer.
 */
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.Objects.Characters;
using Assets;
using Assets.Script.Objects;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Controllers;
using Assets.Script.Text;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.Popup
{
	public class DeathPopupDialog : PopupDialogView
	{
	    public static DeathPopupDialog Inst = null;
		public GameObject 物品图标;
		public UILabel 道具名;
		public UILabel 道具数量;
		public GameObject 道具足够提示;
		public GameObject 道具不够提示;
		public UIButton 复活按钮;

		int mTimer;	
		/// <summary>
		/// Layer returned by ChatBtnToTop, kept so either close path can hand it back to
		/// ResetChatBtnLayer.
		/// </summary>
		int mChatBtnLayer = 0;
#region 接口
		protected override bool InitView()
		{
			if (false == base.InitView()) { return false; }
			Inst = this;
			
			if (null != FightingMainView.Inst)
			{
				// Raises the chat button above this popup's panel depth so it stays usable while
				// the prompt covers the screen.
				mChatBtnLayer = FightingMainView.Inst.ChatBtnToTop(RootPanel.depth);
			}

            if (null != H2DLocalPlayerController.LocalPlayerController)
            {
                // Only switches animation when the player is not already in 被击2, so an animation
                // already playing is not restarted.
                if (H2DLocalPlayerController.LocalPlayerController.ThisAnim.NowAnimType != Controllers.AnimType.被击2)
                {
                    H2DLocalPlayerController.LocalPlayerController.ThisAnim.ChangeAnim(Controllers.AnimType.被击2, false);
                }
            }
			
			return true;
		}
		
		protected override void SetParam(params object[] ps)
		{	
			// ps[0] is the death count and ps[1] the countdown value, copied into both mTimer and
			// the inherited 倒计时.
			int deadNum = (int)ps[0];				//死亡次数
			mTimer = (int)ps[1];
			倒计时 = mTimer;
			
			bool showNotice = true;
		
			//道具		
			int propID = ConstLuaTable.Inst.IntValue(ConstName.RELIFE_COST_ITEM_ID);
			int propNum = 0;
			int[] propNumArray = ConstLuaTable.Inst.IntArrayValue(ConstName.RELIFE_COST_ITEM_NUM);
			if ( propNumArray != null)
			{
				// Picks the cost by death count and clamps to the last entry. For a three-entry
				// array, deaths 1 and 2 use entries 0 and 1, and deaths 3 or more use entry 2.
				if (deadNum < propNumArray.Length)
				{
					propNum = propNumArray[deadNum-1];
				}
				else
				{
					propNum = propNumArray[propNumArray.Length - 1];
				}
			}
			
			int propCount = 0;
			ItemBaseData[] itemBaseList = AutoSingleT<SharedItemBag>.Inst.FindItems(propID, ref propCount);
			if ( itemBaseList != null )
			{
				// The item notice is hidden only when matching items exist and their total count
				// covers the cost.
				if (propCount >= propNum)
				{
					showNotice = false;
				}
			}
			else
			{
				propCount = 0;
			}
			
			ItemLuaTable.ValDesc data = ItemLuaTable.Inst[propID];
			
			var iconView = 物品图标.GetComponentInChildren<IconViewItemBase>();
			// Destroys any icon left from an earlier SetParam call before adding a new one.
			if ( null != iconView )
			{
				Destroy(iconView.gameObject);
			}
			
			// Uses the first owned stack for a dynamic icon, or falls back to a static icon built
			// from the item ID when none is owned.
			if ( itemBaseList != null && itemBaseList.Length > 0 )
			{
				IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(itemBaseList[0], 物品图标);
				icon.SetData(BagType.bag, itemBaseList[0], true);
			}
			else
			{
				IconViewStaticItem icon = SharedUIViewData.AddStaticItemIcon(propID, 0, 物品图标);
				icon.SetData(propID, 0, true);
			}
			
			// A short count gets a colour tag prefix, so it shows differently from a sufficient
			// count.
			if ( propCount < propNum)
			{
				道具数量.text = string.Format("[ffffff]{0}/{1}", propCount, propNum);
			}
			else
			{
				道具数量.text = string.Format("{0}/{1}", propCount, propNum);
			}
			道具名.text = data.Name;
			
			if ( showNotice )
			{
				//元宝
				int[] goldArray = ConstLuaTable.Inst.IntArrayValue(ConstName.RELIFE_COST_GOLD_NUM);
				int gold = 0;
				// Gold cost uses the same clamped death-count lookup as the item cost.
				if (deadNum < goldArray.Length)
				{
					gold = goldArray[deadNum-1];
				}
				else
				{
					gold = goldArray[goldArray.Length - 1];
				}
				
				道具足够提示.SetActive(false);
				道具不够提示.SetActive(true);
				
				// When items are short, the revive button depends only on whether the player's
				// gold covers the gold cost.
				if ( Objects.Characters.LocalPlayer.Inst.ConsumeInfo.Gold >= gold )
				{
					复活按钮.isEnabled = true;
				}
				else
				{
					复活按钮.isEnabled = false;
				}
			}
			else
			{
				道具足够提示.SetActive(true);
				道具不够提示.SetActive(false);
				
				复活按钮.isEnabled = true;
			}
		}
		
		protected override void OnConfirm()         //复活按钮
		{
		    // 锁死屏幕
			TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_Relife>.Create());
			// Closes through OnForceClose, so reviving does not send the leave-copy-scene request.
			OnForceClose();
		}

		public override void OnClose()
		{
			if (null != FightingMainView.Inst)
			{
				FightingMainView.Inst.ResetChatBtnLayer(mChatBtnLayer);
			}
			
			// While fading out, close returns after restoring the chat layer, so repeated calls do
			// not resend the leave request.
			if (mFadeOut) return;
			
			Inst = null;
			// Flags that the copy scene was left from the death state before the leave request
			// goes out.
			SharedCopyScenesInfo.死亡状态退出副本 = true;
			TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_LeaveCopyScene>.Create());
			base.OnClose();
		}

        /// <summary>
        /// Closes without leaving the copy scene. It is used after a revive request.
        /// </summary>
        public void OnForceClose()
        {
            if (null != FightingMainView.Inst)
            {
                FightingMainView.Inst.ResetChatBtnLayer(mChatBtnLayer);
            }

            if (mFadeOut) return;
            Inst = null;
            base.OnClose();
        }
#endregion
	}
}
