/*
 * Shows the icon of one trial-expedition equipment slot. InitView starts a coroutine that checks
 * once per frame until SetParam has given a slot within the valid range, and only then builds the
 * icon.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.UIView.Item;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// 试炼探险装备详细信息对话框
    /// </summary>
	public class GambleEquipDetailDialog : PopupDialogView
	{
		public GameObject 图标;
		Text.装备物品类型 mEquipPart = Text.装备物品类型.max;

		#region 接口
		protected override bool InitView()
		{	
			if (false == base.InitView()) { return false; }

			StartCoroutine(DoBuildItem());

			return true;
		}
		
		protected override void SetParam(params object[] ps)
		{
			if (ps.Length == 1)
			{
				mEquipPart = (Text.装备物品类型)((int)ps[0]);
			}
		}

		protected virtual IEnumerator DoBuildItem()
		{
			// Slots below 武器 or at max, including the initial max, count as not yet set.
			while (mEquipPart < 装备物品类型.武器 || mEquipPart >= 装备物品类型.max)
			{
				yield return 0;
			}

			IconViewGambleEquip icon = SharedUIViewData.AddGambleEquipIcon(mEquipPart, 图标, null, string.Empty, 17);
			icon.SetData( mEquipPart, true );
			yield return 0;
		}
		#endregion
    }
}
