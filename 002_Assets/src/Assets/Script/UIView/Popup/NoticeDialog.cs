/*
 * Shows notice entries from the notice table in a scroll list that fades in with the dialog.
 * SetParam optionally prepares the fade, hides the scroll panel and builds one item per entry.
 * While the dialog fades, UpdateBefore keeps the scroll panel's alpha equal to the root panel's.
 * When the fade-in ends, OnFadeOvered resets the scroll position and makes the panel fully
 * visible.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.UIView.Login;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Script.UIView.Popup
{
	/// <summary>
	/// 版本更新说明
	/// </summary>
	public class NoticeDialog : PopupDialogView
	{
		/// <summary>
		/// 滚动容器
		/// </summary>
		public ScrollViewport 滚动容器;

		/// <summary>
		/// 列表
		/// </summary>
		public ScrollTable 列表;

		/// <summary>
		/// 模板
		/// </summary>
		public GameObject 模板;

		/// <summary>
		/// 设置弹框参数.必须在调用InitView方法之前调用
		/// </summary>
		/// <param name="ps">参数</param>
		protected override void SetParam(params object[] ps)
		{
			if (ps.Length == 1 && ps[0] is bool)
			{
				bool iisFadeIn = (bool)ps[0];
				if (iisFadeIn)
				{
					// Passing true starts the background fade from full transparency.
					淡入背景色.a = 0;
				}

				if (null != UISingleViewFadePanel<LoginUIView>.Inst)
				{
					// Runs only when a bool argument is given; it hides the login panel while the
					// notices show.
					UISingleViewFadePanel<LoginUIView>.Inst.登陆面板.alpha = 0;
				}
			}
			
			// Marks the panel's widgets non-static and hides it until the fade runs.
			滚动容器.panel.widgetsAreStatic = false;
			滚动容器.panel.alpha = 0;
			OnAddItem();
		}

		/// <summary>
		/// 每帧被调用的方法
		/// </summary>
		protected override void UpdateBefore()
		{
			base.UpdateBefore();
			滚动容器.panel.alpha = RootPanel.alpha;
		}

		/// <summary>
		/// 添加新条目
		/// </summary>
		private void OnAddItem()
		{
			Dictionary<NoticeLuaTable.KeyDesc, NoticeLuaTable.ValDesc> todoList = NoticeLuaTable.Inst.Datas;
			List<NoticeLuaTable.ValDesc> UnitlAchieveds = new List<NoticeLuaTable.ValDesc>();
			// Items follow the dictionary's enumeration order.
			UnitlAchieveds.AddRange(todoList.Values);
			for (int i = 0; i < UnitlAchieveds.Count; i++)
			{
				GameObject item = NGUITools.AddChild(列表.gameObject, 模板);
				item.SetActive(true);
				NoticeContextItem nci = item.GetComponent<NoticeContextItem>();
				nci.SetData(UnitlAchieveds[i].Title, UnitlAchieveds[i].Text, 列表.元素间距.y, 滚动容器);
			}
			列表.repositionNow = true;
		}
		
		/// <summary>
		/// 滚动区域暂时会晚于淡入淡出完成
		/// </summary>
		/// <param name="fadeIn">是否淡入</param>
		protected override void OnFadeOvered(bool fadeIn)
		{
			base.OnFadeOvered(fadeIn);
			if (fadeIn)
			{
				// Resets the scroll only after fade-in, so the list starts at its top once fully
				// shown.
				滚动容器.ResetPosition();
				滚动容器.panel.alpha = 1;
			}
		}
	}
}
