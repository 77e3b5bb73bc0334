/*
 * Slides a chat title panel between an expanded and a collapsed height and swaps the expand and
 * collapse buttons to match. OnHide and OnShow each start a coroutine that moves the transform's
 * local Y at a fixed speed per second. Two busy flags let only one move run at a time, and a
 * static flag makes a newly started panel snap straight to the last chosen state.
 */
using Assets.Script.UIHlp;
using System.Collections;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
	public class SimpleChatTitlePanel : MonoBehaviour
	{
		/// <summary>
		/// Static, so it is shared by every instance and outlives a single panel; OnHide and OnShow
		/// set it when a move starts, not when it ends.
		/// </summary>
		private static bool LastShowingState = true;

		public UIWidget 底板;

		public GameObject 展开按钮;

		public GameObject 收起按钮;

		public float 收起偏移 = 18f;

		public float 收起速度 = 50f;

		public float 展开速度 = 80f;

		public Transform 展开位置;

		private float mShowingPosY;

		private bool mHideing;

		private bool mShowing;

		private void Start()
		{
			this.mShowingPosY = this.展开位置.localPosition.y;
			if (SimpleChatTitlePanel.LastShowingState)
			{
				this.展开按钮.SetActive(false);
				this.收起按钮.SetActive(true);
			}
			else
			{
				this.收起按钮.SetActive(false);
				this.展开按钮.SetActive(true);
				// Collapsed Y keeps 收起偏移 of the panel visible: with a shown Y of 100, a 底板 height
				// of 120 and the default offset 18, the panel sits at -2.
				float num = this.mShowingPosY - (float)this.底板.height + this.收起偏移;
				Vector3 localPosition = base.transform.localPosition;
				localPosition.y = num;
				base.transform.localPosition = localPosition;
			}
		}

		public void OnHide()
		{
			// Calls made while either move is running are dropped, so a click during an animation
			// does nothing and does not change LastShowingState.
			if (this.mHideing || this.mShowing)
			{
				return;
			}
			base.StartCoroutine(this.DoHideing());
			SimpleChatTitlePanel.LastShowingState = false;
		}

		private IEnumerator DoHideing()
		{
			this.mHideing = true;
			float endPosY = this.mShowingPosY - (float)this.底板.height + this.收起偏移;
			Vector3 pos = base.transform.localPosition;
			// At 50 units per second and 60 frames, each frame drops about 0.83, so the last step
			// usually overshoots; the lines after the loop snap to the exact end.
			while (base.transform.localPosition.y > endPosY)
			{
				yield return 0;
				pos.y -= Time.deltaTime * this.收起速度;
				base.transform.localPosition = pos;
			}
			pos.y = endPosY;
			base.transform.localPosition = pos;
			this.收起按钮.SetActive(false);
			this.展开按钮.SetActive(true);
			yield return 0;
			this.mHideing = false;
			yield break;
		}

		public void OnShow()
		{
			if (this.mHideing || this.mShowing)
			{
				return;
			}
			base.StartCoroutine(this.DoShowing());
			SimpleChatTitlePanel.LastShowingState = true;
		}

		private IEnumerator DoShowing()
		{
			this.mShowing = true;
			// Buttons swap at the start of showing but only at the end of hiding.
			this.展开按钮.SetActive(false);
			this.收起按钮.SetActive(true);
			Vector3 pos = base.transform.localPosition;
			while (pos.y < this.mShowingPosY)
			{
				yield return 0;
				pos.y += Time.deltaTime * this.展开速度;
				base.transform.localPosition = pos;
			}
			pos.y = this.mShowingPosY;
			base.transform.localPosition = pos;
			yield return 0;
			this.mShowing = false;
			yield break;
		}

		public void OnOpenChat()
		{
			SharedUIViewData.LoadUIViewRes<Assets.Script.UIView.Chat.ChatMainView>(界面类型.聊天界面, null);
		}
	}
}
