/*
 * Shows the details of one item in a popup: icon, title in quality colour, description, owned
 * count, a binding tag and a single action button chosen by how the popup was opened. SetParam
 * runs first and stores the item, either as full item data or as a bare ID and count, plus an
 * optional operation type. InitView then starts DoBuildItem, which sets the buttons through
 * UpdateUnitState before filling the content. OnConfirm acts on whichever button is visible.
 * GetParams hands the stored item back on confirm.
 */
using System.Collections;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using String = System.String;
using System;
using Assets.Script.Text;

namespace Assets.Script.UIView.Popup
{
	/// <summary>
	/// 物品详情弹框方法
	/// </summary>
	public class ItemDetailsPopupDialog : PopupDialogView
	{
		#region 界面变量 变量

		public GameObject 图标;

		public UILabel 数量;

		public GameObject 使用按钮;

		public GameObject 关闭按钮;

		public GameObject 发送按钮;

		public GameObject 取下按钮;

		public GameObject 领取按钮;

		public GameObject 绑定类型;

		#endregion

		#region 数据变量

		/// <summary>
		/// Stays null when the popup was opened with only an ID and a count; every check on it
		/// chooses between the data-driven path and the ID-only path.
		/// </summary>
		protected ItemBaseData mItemData;

		protected int mItemID;

	    protected short mItemCount;

		#region 操作类型

		/// <summary>
		/// Left at max unless SetParam receives an operation type, so UpdateUnitState uses its
		/// default branch.
		/// </summary>
		protected UIView.Item.物品操作类型 操作类型 = Item.物品操作类型.max;

		#endregion

		#endregion

		#region 加载方法

		/// <summary>
		/// 初始化界面
		/// </summary>
		/// <returns>成功返回true</returns>
		protected override bool InitView()
		{
			if (!base.InitView())
			{
				return false;
			}
			// The ID and count come from SetParam, which is why SetParam must run before InitView.
			StartCoroutine(DoBuildItem(mItemID, mItemCount));
			return true;
		}

		/// <summary>
		/// 设置弹框参数.必须在调用InitView方法之前调用
		/// </summary>
		/// <param name="ps">物品ID</param>
		protected override void SetParam(params object[] ps)
		{
			// Accepts three shapes: [operation type, item data] or [operation type, ID, count];
			// [item data]; or [ID, count].
			if (ps[0] is 物品操作类型)
			{
				操作类型 = (物品操作类型)ps[0];
				if (ps[1] is ItemBaseData)
				{
					mItemData = ps[1] as ItemBaseData;
					mItemID = mItemData.id;
					mItemCount = mItemData.count;
				}
				else
				{
					mItemID = (int) ps[1];
					// The count must arrive boxed as an int; unboxing a boxed short through (int)
					// throws InvalidCastException.
					mItemCount = (short)(int) ps[2];
				}
			}
			else if (ps[0] is ItemBaseData)
			{
				mItemData = ps[0] as ItemBaseData;
				mItemID = mItemData.id;
				mItemCount = mItemData.count;
			}
			else
			{
				mItemID = (int) ps[0];
				mItemCount = (short)(int) ps[1];
			}
		}

		protected override object[] GetParams(弹框按钮 t)
		{
			// On confirm, returns [item data] when it is known and otherwise [ID, count]; other
			// buttons defer to the base class.
			if (t == 弹框按钮.确认)
			{
				if (null != mItemData)
				{
					return new object[] { mItemData };
				}
				return new object[] { mItemID, mItemCount };
			}
			return base.GetParams(t);
		}

		/// <summary>
		/// Shows exactly one action button per branch and hides the rest; each button is optional
		/// and null-checked.
		/// </summary>
		protected virtual void UpdateUnitState()
		{
			switch (操作类型)
			{
				case Item.物品操作类型.发送:
					if (null != 使用按钮)
					{
						使用按钮.SetActive(false);
					}

					if (null != 取下按钮)
					{
						取下按钮.SetActive(false);
					}

					if (null != 领取按钮)
					{
						领取按钮.SetActive(false);
					}

					// Only an unbound item with known data can be sent; a bound item or an ID-only
					// popup falls back to the close button.
					if (null != mItemData && !mItemData.binded)
					{
						if (null != 关闭按钮)
						{
							关闭按钮.SetActive(false);
						}

						if (null != 发送按钮)
						{
							发送按钮.SetActive(true);
						}
					}
					else
					{
						if (null != 发送按钮)
						{
							发送按钮.SetActive(false);
						}

						if (null != 关闭按钮)
						{
							关闭按钮.SetActive(true);
						}
					}
					break;
				case Item.物品操作类型.取下:
					if (null != 领取按钮)
					{
						领取按钮.SetActive(false);
					}

					if (null != 使用按钮)
					{
						使用按钮.SetActive(false);
					}

					if (null != 关闭按钮)
					{
						关闭按钮.SetActive(false);
					}

					if (null != 发送按钮)
					{
						发送按钮.SetActive(false);
					}
					if (null != 取下按钮)
					{
						取下按钮.SetActive(true);
					}
					break;
				case Item.物品操作类型.领取:
					if (null != 使用按钮)
					{
						使用按钮.SetActive(false);
					}
					if (null != 关闭按钮)
					{
						关闭按钮.SetActive(false);
					}
					if (null != 发送按钮)
					{
						发送按钮.SetActive(false);
					}
					if (null != 取下按钮)
					{
						取下按钮.SetActive(false);
					}
					if (null != 领取按钮)
					{
						领取按钮.SetActive(true);
					}
					break;
				default:
					if (null != 领取按钮)
					{
						领取按钮.SetActive(false);
					}

					// With no operation type, the use button appears only when the bag reports the
					// item usable; otherwise only close shows.
					if (null != mItemData && AutoSingleT<SharedItemBag>.Inst.CanUsed(mItemData))
					{
						if (null != 关闭按钮)
						{
							关闭按钮.SetActive(false);
						}

						if (null != 发送按钮)
						{
							发送按钮.SetActive(false);
						}

						if (null != 取下按钮)
						{
							取下按钮.SetActive(false);
						}

						if (null != 使用按钮)
						{
							使用按钮.SetActive(true);
						}
					}
					else
					{
						if (null != 使用按钮)
						{
							使用按钮.SetActive(false);
						}

						if (null != 发送按钮)
						{
							发送按钮.SetActive(false);
						}

						if (null != 取下按钮)
						{
							取下按钮.SetActive(false);
						}
						
						if (null != 关闭按钮)
						{
							关闭按钮.SetActive(true);
						}
					}
					break;
			}
		}
			
		/// <summary>
		/// Runs as a coroutine because icon setup waits one frame. The button state is fixed first,
		/// so OnConfirm sees the final layout.
		/// </summary>
		protected virtual IEnumerator DoBuildItem(int id, int count)
		{
			UpdateUnitState();

			var data = ItemLuaTable.Inst[id];
			if (null != data)
			{
				// Cleared when a specialised rich view accepts the item (gems, subtype-1 spells,
				// gift packs, or equipment with data). Any other case, including a content view of
				// the wrong type, falls back to the plain description.
				bool showBaseInfo = true;
				if (data.ItemType == 物品类型.宝石)
				{
					var richView = 内容 as InlayItemRichTextView;
					if (null != richView)
					{
						richView.物品ID = id;
						richView.地址 = "Item/GemItemDesc.html";
						showBaseInfo = false;
					}
				}
				else if (data.ItemType == 物品类型.咒文 && data.SubType == 1)
				{
					var richView = 内容 as InlayItemRichTextView;
					if (null != richView)
					{
						richView.物品ID = id;
						richView.地址 = "Item/ASpellItemDesc.html";
						showBaseInfo = false;
					}
				}
				else if (data.ItemType == 物品类型.礼包)
				{
					var richView = 内容 as GiftItemRichTextView;
					if (null != richView)
					{
						richView.物品ID = id;
						showBaseInfo = false;
					}
				}
				else if (data.ItemType == 物品类型.装备 )
				{
					var richView = 内容 as EquipRichTextView;
					if (null != richView && mItemData != null)
					{
						richView.地址 = "Item/Template0.html";
                        richView.装备数据 = mItemData as EquipItemData;
						showBaseInfo = false;
					}
				}
				if (showBaseInfo)
				{
					内容.地址 = string.Empty;
					string richText = "<space hor=\"30\">";
					richText += data.Desc;
					richText += "</space><br>";
					richText += "<font size=\"24\">";
					内容.SetText(richText);
				}
				if (null != 标题)
				{
					标题.text = data.Name;
					标题.color = data.QualityColor;
				}

			    // The tag shows only for known, not-yet-bound items whose bind type binds on equip
			    // or use.
			    if (mItemData != null && !mItemData.binded && mItemData.bindType == Assets.Script.Shared.绑定类型.装备或使用绑定)
			    {
			        绑定类型.SetActive(true);
			    }
			    else
			    {
                    绑定类型.SetActive(false);
			    }
				if (null != 数量)
				{
					int hasCount = 0;
					// Shows the total the bag holds for this ID, not the count passed in.
					AutoSingleT<SharedItemBag>.Inst.FindItems(id, ref hasCount);
					数量.text = hasCount.ToString();
				}
			    // Set after the address or text has changed, so the content view parses its new
			    // content again.
			    内容.重新解析 = true;
				// Removes the icon from an earlier build so that repeated builds leave only one
				// icon under the slot.
				var baseIcon = 图标.GetComponentInChildren<IconViewDynamicItem>();
				if (null != baseIcon)
				{
					Destroy(baseIcon.gameObject);
				}

				if (null != mItemData)
				{
                    IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(mItemData, 图标, null, false, 16, -1, false, string.Empty, string.Empty);
                    if (null != icon)
                    {
						// Waits one frame after creating the icon before filling it with the item.
						yield return 0;
                        icon.SetData(BagType.bag, mItemData, true);
					}
				}
				else
				{
					IconViewStaticItem icon = SharedUIViewData.AddStaticItemIcon(id, 1, 图标, null, false, 17, 0, 0);
					if (null != icon)
					{
						yield return 0;
						icon.SetData(id, count, false);
					}
				}
			}
		}

		/// <summary>
		/// 确定按钮被按下
		/// </summary>
		protected override void OnConfirm()
		{
			if (null != 使用按钮 && 使用按钮.activeSelf)
			{
				// Uses the item by its bag index, so this path needs item data; the use button
				// only shows when that data exists.
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_UseItem>.Create((int) mItemData.index));
				OnClose();
			}
			else if (null != 发送按钮 && 发送按钮.activeSelf || null != 取下按钮 && 取下按钮.activeSelf)
			{
				// Send and take-off confirmations go through the base confirm flow rather than
				// closing directly.
				base.OnConfirm();
			}
			else if (null != 关闭按钮 && 关闭按钮.activeSelf)
			{
				OnClose();
			}
			else
			{
				base.OnConfirm();
			}
		}
		#endregion
	}
}
