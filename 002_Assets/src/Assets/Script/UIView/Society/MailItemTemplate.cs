/*
 * Shows one mail row: read state, title, attachment icon, sender or system mark, and a countdown
 * that runs as a coroutine on this component. SetParams picks one of three countdown styles from
 * the MailInfo flags. These are a fixed "permanent" text, a per-second mm:ss timer, or a coarser
 * timer that goes from days to hours and minutes to seconds. The index overload only stores the
 * position and then does the same work.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Society
{
	public class MailItemTemplate : MonoBehaviour
	{
		// 已读未读状态
		public UISprite 已读标记;

		// 邮件标题
		public UILabel 标题;

		// 邮件倒计时
		public UILabel 倒计时;
		
		// 邮件发送者
		public UILabel 发件人;

		// 系统分类邮件标志
		public UILabel 系统标志;

		// 附件标志
		public GameObject 附件图标;

		// 邮件索引
		private int mIndex = 0;

		// 邮件ID
		private int mMailID = -1;

		// 邮件ID
		public int MailID
		{
			get { return mMailID; }
		}

		public int Index
		{
			get { return mIndex; }
		}
		public void SetParams(int idx, 邮件分类 t, int id, MailInfo info)
		{
			mIndex = idx;
			SetParams(t, id, info);
		}

		public void SetParams(邮件分类 t, int id, MailInfo info)
		{
			// Stops any countdown left from an earlier call, including one restarted by DoTimer1
			// itself, so a reused row shows only this mail's timer.
			StopAllCoroutines();
			mMailID = id;
			if (info.Readed)
			{
				已读标记.spriteName = "已读邮件";
			}
			else
			{
				已读标记.spriteName = "未读邮件";
			}
			
			标题.text = info.Title;
			// NoTimer takes priority over IsChargeAttach; the coarse timer runs only when both
			// flags are false.
			if (info.NoTimer)
			{
				倒计时.text = SharedShowStrings.永久.ToString();
			}
			else if (info.IsChargeAttach)
			{
				StartCoroutine(DoTimer(info.RealTime));
			}
			else
			{
				StartCoroutine(DoTimer1(info.RealTime));
			}

			if (info.HasAttach)
			{
				附件图标.SetActive(true);
			}
			else
			{
				附件图标.SetActive(false);
			}

			// 如果不是玩家的邮件类型，显示系统标志而不显示发送者
			switch (t)
			{
				case 邮件分类.系统:
				case 邮件分类.拍卖行:
					发件人.gameObject.SetActive(false);
					系统标志.gameObject.SetActive(true);
					break;
				case 邮件分类.玩家:
					系统标志.gameObject.SetActive(false);
					发件人.text = info.Sender;
					发件人.gameObject.SetActive(true);
					break;
				default:
					发件人.gameObject.SetActive(false);
					系统标志.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// 倒计时
		/// </summary>
		/// <param name="d">秒数</param>
		/// <returns></returns>
		private IEnumerator DoTimer(float d)
		{
			// oneSec accumulates frame time so that the count drops by one about every second;
			// minutes are not wrapped into hours, so d = 7200 shows 120:00.
			float oneSec = 1;
			int delay = Mathf.RoundToInt(d);
			// Negative input is treated as 0, which shows 00:00 and ends the timer at once.
			if (delay < 0)
			{
				delay = 0;
			}
			int min = delay/60;
			int sec = delay%60;
			倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
			while (delay > 0)
			{
				yield return 0;
				if (oneSec <= 0)
				{
					delay --;
					min = delay/60;
					sec = delay%60;
					倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
					oneSec = 1;
				}
				else
				{
					oneSec -= Time.deltaTime;
				}
			}
		}

		private IEnumerator DoTimer1(float d)
		{
			int delay = Mathf.RoundToInt(d);
			if (delay < 0)
			{
				delay = 0;
			}
			int oneHourSec = 60*60;
			int oneDaySec = 24*oneHourSec;
			// Above one day, a rounded day count is shown once and never updated (100000 s gives
			// 1); exactly 86400 s is not above oneDaySec and falls into the hour branch as 24:00.
			if (delay > oneDaySec)
			{
				int day = Mathf.RoundToInt((float)delay/oneDaySec);
				倒计时.text = day.ToString() + SharedShowStrings.天;
			}
			else if (delay > oneHourSec)
			{
				int totalMin = delay/60;
				int sec = delay%60;
				int hour = totalMin/60;
				int min = totalMin%60;
				倒计时.text = hour.ToString()+ ":" +min.ToString("D2");
				// Worked case: delay 5430 gives totalMin 90, sec 30 and 1:30; after 30 s the loop
				// ticks down once per minute until totalMin reaches 60 and shows 1:00.
				yield return new WaitForSeconds(sec);
				while (totalMin > 60)
				{
					yield return new WaitForSeconds(60);
					totalMin -- ;
					hour = totalMin/60;
					min = totalMin%60;
					倒计时.text = hour.ToString() + ":" + min.ToString("D2");
				}
				// A new coroutine then starts with 3600, which is not above oneHourSec, so it
				// shows 60:00 and counts down second by second.
				StartCoroutine(DoTimer1(3600));
			}
			else
			{
				int min = delay/60;
				int sec = delay%60;
				倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
				// Below an hour, the text updates once per second until it reaches 00:00.
				while (delay > 0)
				{
					yield return new WaitForSeconds(1);
					delay--;
					min = delay/60;
					sec = delay%60;
					倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
				}
			}
		}
	}
}
