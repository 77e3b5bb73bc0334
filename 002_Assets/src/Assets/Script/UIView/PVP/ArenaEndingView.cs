/*
 * Fills one line per arena result with name and honour once at init. Each frame it then shows the
 * shared end delay rounded up, and closes the view when that delay reaches zero or below.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.PVP
{
	/// <summary>
	/// 竞技场结算界面: 每个参与者的荣誉结算, 到结算倒计时结束时关闭
	/// </summary>
	public class ArenaEndingView : UISingleViewFadePanel<ArenaEndingView>
	{
		public UILabel 结算列表;
		public UILabel 关闭倒计时;

		protected override bool InitView()
		{
			return base.InitView() && OnRefushUI();
		}

		public override bool OnRefushUI(params object[] ps)
		{
			var info = AutoSingleT<SharedArenaInfo>.Inst;
			var text = new System.Text.StringBuilder();
			foreach (var r in info.ResultList)
			{
				text.AppendLine(r.Name + " " + r.Honour);
			}
			结算列表.text = text.ToString();
			return true;
		}

		protected override void UpdateAfter()
		{
			var left = AutoSingleT<SharedArenaInfo>.Inst.EndDelayTime;
			关闭倒计时.text = Mathf.CeilToInt(left).ToString();
			if (left <= 0)
			{
				OnClose();
			}
		}
	}
}
