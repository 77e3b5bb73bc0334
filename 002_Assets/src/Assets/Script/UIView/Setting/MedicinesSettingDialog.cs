/*
 * Edits the single medicine-quality preference through two opposite toggles: InitView loads the
 * stored bool, and OnApply saves it and closes.
 */
using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.UIView.Popup;

namespace Assets.Script.UIView.Setting
{
	/// <summary>
	/// 药过滤设置弹框
	/// </summary>
	public class MedicinesSettingDialog : PopupDialogView
	{
		#region 界面变量 变量

		public UIToggle 高品质;

		public UIToggle 低品质;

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

			SharedUserConfig userConfig = AutoSingleT<SharedUserConfig>.Inst;
			高品质.value = (bool)userConfig[UserConfigType.medicines];
			低品质.value = !(bool)userConfig[UserConfigType.medicines];
			return true;
		}

		/// <summary>
		/// 确定
		/// </summary>
		private void OnApply()
		{
			SharedUserConfig userConfig = AutoSingleT<SharedUserConfig>.Inst;
			// Only the high-quality toggle is stored; the low-quality toggle is its opposite.
			userConfig[UserConfigType.medicines] = 高品质.value;
			OnClose();
		}

		#endregion
	}
}
