/*
 * Shows the details of an equipment or strengthening-material item, with buttons for equipping and
 * decomposing. SetParam reads optional leading enums and then either an EquipItemData or an ID
 * plus index. InitView then starts DoBuildItem, which sets the button state, title, description,
 * bind label and icon. On confirm, GetParams returns a payload whose shape depends on the bag type
 * and on whether full item data was given. The mMaterialOpt flag records which button confirmed.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.UIView.Item;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.UIHlp;
using Assets.Script.Logic.Models;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
	/// 装备强化材料对话框
    /// </summary>
    public class EquipIntensifyMaterialDialog : PopupDialogView
    {
		public GameObject 图标;
		public UIButton 分解按钮;
		public UIButton 装备按钮;
		public GameObject 选中装备;
		public GameObject 替换装备;
		public GameObject 取下装备;
		public GameObject 绑定类型;
        public EquipDetailsTitleView 标题面板;

		/// <summary>
		/// The max values act as "not given" markers until SetParam sets them.
		/// </summary>
		BagType mInBagType = BagType.max;
		EquipItemData mEquipData = null;
		int mItemID = 0;
		short mItemIndex = -1;
		PackBtnState mBtnState = PackBtnState.max;

        private 物品操作类型 物品操作 = 物品操作类型.max;
        private 强化材料操作类型 材料操作 = 强化材料操作类型.max;
		/// <summary>
		/// True when confirmation came from OnMatConfirm and false for the use button. It is sent
		/// to listeners through GetParams.
		/// </summary>
		bool mMaterialOpt = false;

		
		#region 接口
		protected override bool InitView()
		{	
			if (false == base.InitView()) { return false; }
			
			// Reads mItemID when it starts, so SetParam has to have run before this or the lookup
			// uses ID 0.
			StartCoroutine(DoBuildItem(mItemID));
			
			return true;
		}
		
		protected override void SetParam(params object[] ps)
		{
			// Each optional enum is consumed only when its type matches, and idx advances each
			// time. For example, {选中, BagType.bag, 1001, (short)3} sets the operation and bag,
			// skips the material operation, and leaves two values for ID and index.
			int idx = 0;

            if (ps[idx] is 物品操作类型)
            {
                物品操作 = (物品操作类型)((int)ps[idx++]);
            }

            if (ps[idx] is 强化材料操作类型)
            {
                材料操作 = (强化材料操作类型)((int)ps[idx++]);
            }
            
			if ( ps[idx] is BagType )
			{
				mInBagType = (BagType)((int)ps[idx++]);
			}

			// The values left after the enums pick the form: one value is EquipItemData, and two
			// are item ID and slot index.
			if ( ps.Length - idx == 1 )
			{
				mEquipData = ps[idx++] as EquipItemData;
                mItemID = mEquipData.id;
                mItemIndex = mEquipData.index;
			}
			else if ( ps.Length - idx == 2 )
			{
				mItemID = (int)ps[idx++];
				mItemIndex = (short)ps[idx++];
			}
		}
		
		void UpdateUnitState()
		{
			// Exactly one of the three equip markers stays active. An unknown operation shows 选中装备
			// but disables the equip button.
			switch (物品操作)
			{
				case 物品操作类型.选中:
					{
						替换装备.SetActive(false);
						取下装备.SetActive(false);
						选中装备.SetActive(true);
						装备按钮.isEnabled = true;
					}
					break;
				case 物品操作类型.替换:
					{
						取下装备.SetActive(false);
						选中装备.SetActive(false);
						替换装备.SetActive(true);
						装备按钮.isEnabled = true;
					}
					break;
				case 物品操作类型.取下:
					{
						选中装备.SetActive(false);
						替换装备.SetActive(false);
						取下装备.SetActive(true);
						装备按钮.isEnabled = true;
					}
					break;
				default:
					{
						装备按钮.isEnabled = false;
						取下装备.SetActive(false);
						替换装备.SetActive(false);
						选中装备.SetActive(true);
					}
					break;
			}

			switch (材料操作)
			{
				case 强化材料操作类型.分解:
					{
						// Decompose is allowed only for the 分解 operation and only when the item
						// sits in the bag.
						分解按钮.isEnabled = (mInBagType == BagType.bag);
					}
					break;
				default:
					{
						分解按钮.isEnabled = false;
					}
					break;
			}
		}

		protected virtual IEnumerator DoBuildItem(int id)
		{
			UpdateUnitState();
			ItemLuaTable.ValDesc data = ItemLuaTable.Inst[id];
			if ( data != null )
			{
				if (mEquipData != null)
				{
					标题面板.UpdateTitle( mEquipData, data );
				}
				else
				{
					标题面板.UpdateTitle( id, 0, data );
				}

				// Equipment with full data is rendered from the HTML template through
				// EquipRichTextView. Everything else clears the template address and gets markup
				// built from the item description.
				EquipRichTextView richView = 内容 as EquipRichTextView;
                if (null != richView && mEquipData != null)
                {
                    richView.地址 = "Item/Template0.html";
					richView.装备数据 = mEquipData;
                    richView.重新解析 = true;
                }
                else
                {
                    内容.地址 = string.Empty;
                    string richText = "<space hor=\"30\">";
                    richText += data.Desc;
                    richText += "</space><br>";
                    richText += "<font size=\"24\">";
                    
                    内容.SetText( richText );
                }

				// The bind label appears only for unbound items whose bind type binds on equip or
				// use.
				if ( null != mEquipData && !mEquipData.binded && mEquipData.bindType == Assets.Script.Shared.绑定类型.装备或使用绑定 )
				{
					绑定类型.SetActive(true);
				}
				else
				{
					绑定类型.SetActive(false);
				}

				var baseIcon = 图标.GetComponentInChildren<IconViewDynamicItem>();
				if ( null != baseIcon )
				{
					Destroy(baseIcon.gameObject);
				}
				
				if (mEquipData != null)
				{
					var icon = SharedUIViewData.AddDynamicItemIcon(mEquipData, 图标);
					if ( null != icon )
					{
						// Waits one frame after creating the icon before calling SetData on it.
						yield return 0;
						icon.SetData(mInBagType, mEquipData, false);
					}
				}
				else
				{
					var icon = SharedUIViewData.AddStaticItemIcon(id, 0, 图标);
					if ( null != icon )
					{
						yield return 0;
						icon.SetData(id, 0, false);
					}
				}
			}
		}

		protected override object[] GetParams(弹框按钮 t)
		{
			switch (t)
			{
				case 弹框按钮.确认:
					if ( mEquipData != null )
					{
						// Bag type is prepended only for bag or equip sources. For example, bag
						// data gives {bag, flag, data} and another source gives {flag, data}.
						if ( mInBagType == BagType.bag || mInBagType == BagType.equip )
						{
							return new object[]{ mInBagType, mMaterialOpt, mEquipData };
						}
						return new object[]{ mMaterialOpt, mEquipData };
					}
					if ( mInBagType == BagType.bag || mInBagType == BagType.equip )
					{
						return new object[]{ mInBagType, mMaterialOpt, mItemID, mItemIndex };
					}
					return new object[]{ mMaterialOpt, mItemID, mItemIndex };
				default:
					break;
			}

			return base.GetParams(t);
		}

		void OnMatConfirm()
		{
			// Sets the flag before base.OnConfirm so GetParams includes it in the confirm payload.
			mMaterialOpt = true;
			base.OnConfirm();
		}

		protected override void OnConfirm()         //使用按钮
		{
			mMaterialOpt = false;
			base.OnConfirm();
		}
		#endregion
    }
}
