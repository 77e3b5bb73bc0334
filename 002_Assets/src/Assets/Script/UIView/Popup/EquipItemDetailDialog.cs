/*
 * Equipment version of the item details popup, with buttons to equip, unequip, select, replace,
 * take off or send to chat. SetParam reads a bag type, an optional leading operation type and a
 * first-time flag. It strips these before handing the item data or ID and count to the base class,
 * and places a guide arrow when the flag is set. UpdateUnitState refines the base buttons per
 * operation. OnConfirm sends an equip or unequip request depending on which button is showing,
 * then resets the guide process state.
 */
using UnityEngine;
using Assets.Script.UIView.Item;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using System.Collections;
using Assets.Script.UIHlp;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Logic.Models;

namespace Assets.Script.UIView.Popup
{
	public class EquipItemDetailDialog : ItemDetailsPopupDialog
	{
        public GameObject 装备按钮;
        public GameObject 卸下按钮;
		public GameObject 选中按钮;
		public GameObject 替换按钮;
        public EquipDetailsTitleView 标题面板;
		public Transform 指引箭头;

		/// <summary>
		/// Source bag of the shown item. It decides between equip and unequip and is prepended to
		/// the confirm payload.
		/// </summary>
		BagType mInBagType = BagType.max;

		protected override void SetParam( params object[] ps  )
		{
			bool first = false;
			
			// Resets the arrow to fully visible, non-static and hidden on every call, so only a
			// first-time showing reveals it again.
			if (null != 指引箭头)
			{
				UIPanel pn = 指引箭头.GetComponent<UIPanel>();
				if (null != pn)
				{
					pn.widgetsAreStatic = false;
					pn.alpha = 1.0f;
				}
				
				指引箭头.gameObject.SetActive(false);
			}
			
			// With a leading operation type, bag type is ps[1]. Four values mean item data plus
			// flag, and five mean ID, count and flag. Without it, bag type is ps[0] and the counts
			// are three and four.
			if (ps[0] is 物品操作类型)
			{
				mInBagType = (BagType)((int)ps[1]);
				
				if (ps.Length == 4)
				{
					ItemBaseData itemBaseData = ps[2] as ItemBaseData;
					first = (bool)ps[3];
					// Passes the operation type on with the item so the base class can set 操作类型.
					// The bag type and flag stay here.
					base.SetParam(new object[] { ps[0], itemBaseData });
				}
				else if (ps.Length == 5)
				{
					int itemID = (int)ps[2];
					int itemCount = (int)ps[3];
					first = (bool)ps[4];
					base.SetParam(new object[] { ps[0], itemID, itemCount });
				}
			}
			else
			{
				mInBagType = (BagType)((int)ps[0]);
				
				if (ps.Length == 3)
				{
					ItemBaseData itemBaseData = ps[1] as ItemBaseData;
					first = (bool)ps[2];
					base.SetParam(new object[] { itemBaseData });
				}
				else if (ps.Length == 4)
				{
					int itemID = (int)ps[1];
					int itemCount = (int)ps[2];
					first = (bool)ps[3];
					base.SetParam(new object[] { itemID, itemCount });
				}
			}
			
			// On first showing, the arrow is reparented beside the equip button and offset 60
			// units to its left.
			if ( null != 指引箭头 && null != 装备按钮 && first )
			{
				指引箭头.parent = 装备按钮.transform.parent;
				
				指引箭头.localPosition = new Vector3 ( -60, 0, 0 );
				指引箭头.localScale = Vector3.one;
				
				指引箭头.gameObject.SetActive(true);
			}
		}
		
		protected override void UpdateUnitState()
		{
			base.UpdateUnitState();
			// Every button reference is null-checked, so a prefab may leave any of them
			// unassigned.
			switch ( 操作类型 )
			{
				case 物品操作类型.装备:
					{
						if ( null != 选中按钮)
						{
							选中按钮.SetActive(false);
						}
						if ( null != 替换按钮)
						{
							替换按钮.SetActive(false);
						}
						
						if (mItemData != null)
						{
							// Equip is offered only for a bag item that CanEquip accepts. Unequip
							// is offered only for an equipped item, with its index cast to the
							// equip slot type for CanUnEquip. Any other case falls back to the
							// close button alone.
							if ( mInBagType == BagType.bag && AutoSingleT<SharedItemBag>.Inst.CanEquip( mItemData.index ))
							{
								if ( null != 关闭按钮)
								{
									关闭按钮.SetActive(false);
								}
								if ( null != 卸下按钮)
								{
									卸下按钮.SetActive(false);
								}
								if ( null != 装备按钮)
								{
									装备按钮.SetActive(true);
								}
							}
							else if ( mInBagType == BagType.equip && AutoSingleT<SharedItemBag>.Inst.CanUnEquip( (装备物品类型)mItemData.index))
							{
								if ( null != 关闭按钮)
								{
									关闭按钮.SetActive(false);
								}
								if ( null != 装备按钮)
								{
									装备按钮.SetActive(false);
								}
								if ( null != 卸下按钮)
								{
									卸下按钮.SetActive(true);
								}
							}
							else
							{
								if ( null != 装备按钮)
								{
									装备按钮.SetActive(false);
								}
								if ( null != 卸下按钮)
								{
									卸下按钮.SetActive(false);
								}
								if ( null != 关闭按钮)
								{
									关闭按钮.SetActive(true);
								}
							}
						}
						else
						{
							if ( null != 装备按钮)
							{
								装备按钮.SetActive(false);
							}
							if ( null != 卸下按钮)
							{
								卸下按钮.SetActive(false);
							}
							if ( null != 关闭按钮)
							{
								关闭按钮.SetActive(true);
							}
						}
					}
					break;
				case 物品操作类型.选中:
					{
						if ( null != 关闭按钮)
						{
							关闭按钮.SetActive(false);
						}
						if (null != 装备按钮)
						{
							装备按钮.SetActive(false);
						}
						if (null != 卸下按钮)
						{
							卸下按钮.SetActive(false);
						}
						if (null != 替换按钮)
						{
							替换按钮.SetActive(false);
						}
						if( null != 选中按钮)
						{
							选中按钮.SetActive(true);
						}
					}
					break;
				case 物品操作类型.替换:
					{
						if ( null != 关闭按钮)
						{
							关闭按钮.SetActive(false);
						}
						if (null != 装备按钮)
						{
							装备按钮.SetActive(false);
						}
						if( null != 选中按钮)
						{
							选中按钮.SetActive(false);
						}
						if (null != 卸下按钮)
						{
							卸下按钮.SetActive(false);
						}
						if( null != 替换按钮)
						{
							替换按钮.SetActive(true);
						}
					}
					break;
				case 物品操作类型.发送:
					{
						if ( null != 使用按钮 )
						{
							使用按钮.SetActive(false);
						}
						if ( null != 取下按钮 )
						{
							取下按钮.SetActive(false);
						}
						if ( null != 领取按钮 )
						{
							领取按钮.SetActive(false);
						}
						// Only unbound items can be sent. Bound or missing data shows just the
						// close button.
						if ( mItemData != null && !mItemData.binded )
						{
							if ( null != 关闭按钮)
							{
								关闭按钮.SetActive(false);
							}
							if ( null != 发送按钮 )
							{
								发送按钮.SetActive(true);
							}
						}
						else
						{
							if ( null != 发送按钮 )
							{
								发送按钮.SetActive(false);
							}
							if ( null != 关闭按钮)
							{
								关闭按钮.SetActive(true);
							}
						}
					}
					break;
				case 物品操作类型.取下:
					{
						if ( null != 领取按钮 )
						{
							领取按钮.SetActive(false);
						}
						if ( null != 使用按钮 )
						{
							使用按钮.SetActive(false);
						}
						if ( null != 关闭按钮)
						{
							关闭按钮.SetActive(false);
						}
						if ( null != 发送按钮 )
						{
							发送按钮.SetActive(false);
						}
						if ( null != 取下按钮 )
						{
							取下按钮.SetActive(true);
						}
					}
					break;
				default:
					{
						if ( null != 装备按钮)
						{
							装备按钮.SetActive(false);
						}
						if ( null != 卸下按钮)
						{
							卸下按钮.SetActive(false);
						}
						if (null != 替换按钮)
						{
							替换按钮.SetActive(false);
						}
						if (null != 选中按钮)
						{
							选中按钮.SetActive(false);
						}
						if ( null != 使用按钮 )
						{
							使用按钮.SetActive(false);
						}
						if ( null != 关闭按钮)
						{
							关闭按钮.SetActive(true);
						}
					}
					break;
			}
		}
		
		protected override IEnumerator DoBuildItem(int id, int count)
		{
			ItemLuaTable.ValDesc metaData = ItemLuaTable.Inst[id];
			if ( metaData != null )
			{
				if (mItemData != null)
				{
					// The title uses the full equipment data when present, otherwise the ID and
					// count with table metadata. The base build runs afterwards, and nothing is
					// built when the ID has no table entry.
					标题面板.UpdateTitle( mItemData as EquipItemData, metaData );
				}
				else
				{
					标题面板.UpdateTitle( id, count, metaData );
				}

				yield return StartCoroutine(base.DoBuildItem(id, count));
			}
		}		
		
		protected override object[] GetParams(弹框按钮 t)
		{
			switch (t)
			{
				case 弹框按钮.确认:
					
					if( mItemData != null )
					{
						// The confirm payload is the bag type followed by either the item data or
						// the ID and count.
						return new object[] { mInBagType, mItemData };
					}
					return new object[] { mInBagType, mItemID, mItemCount };
					
				default: break;
			}
			return base.GetParams(t);
		}
		
		protected override void OnConfirm()         //使用按钮
		{
			// The active button decides the request. Equip and unequip send the item index and
			// close through base.OnClose, bypassing base.OnConfirm.
			if ( null != 装备按钮 && 装备按钮.activeSelf )
			{
				TcpIPNetwork.Inst.SendMessage( C2S_Msg_NoLock<C2S_EnOrUnEquip>.Create( 装备穿戴类型.穿上, (int)mItemData.index ));
				
				base.OnClose();
			}
			else if ( null != 卸下按钮 && 卸下按钮.activeSelf )
			{
				TcpIPNetwork.Inst.SendMessage( C2S_Msg_NoLock<C2S_EnOrUnEquip>.Create( 装备穿戴类型.卸下 , (int)mItemData.index) );
				
				base.OnClose();
			}
			else
			{
				base.OnConfirm();
			}
			
			if ( null != 指引箭头 )
			{
				指引箭头.gameObject.SetActive(false);
			}

			// Confirming ends the current guide step, whichever button was used.
			AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
		}

		void OnSendToChat()
		{
			// Hands the item and its bag to the chat view, then closes the popup.
			Chat.ChatMainView.OnSendItem( mInBagType, mItemData, null );
			OnClose();
		}
	}
}
