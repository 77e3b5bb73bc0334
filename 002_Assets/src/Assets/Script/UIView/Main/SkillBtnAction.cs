/*
 * Drives the main view's skill buttons: each instance registers in a static list, and static entry
 * points refresh, show, hide, start or reset cooldowns across it. A button reads its slot's skills
 * from the shared skill list, takes the second entry when there are exactly two and otherwise the
 * first, and sets sprites and marks from the skill table. Presses go to the local player
 * controller; on success a coroutine counts the cooldown down in about 0.1 s steps with a fill
 * overlay and label. A temporary skill takes over the slot until its lifetime runs out or it is
 * used.
 */
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
	public class SkillBtnAction : MonoBehaviour
	{
		/// <summary>
		/// Entries are added once in Awake and stay until OnClearSkillBtns empties the list.
		/// </summary>
		private static List<SkillBtnAction> mSkillBtnList = new List<SkillBtnAction>();

		public 技能槽位 槽位 = 技能槽位.max;

		public Assets.Script.UIView.Control.UIImageLabel CD计时;

		public UIButton 按钮;

		public UISprite 按钮状态;

		public GameObject 精英标记;

		public GameObject 临时标记;

		private TempSkillInfo mTempSkill;

		/// <summary>
		/// Set by OnHideButton so refreshes leave a hidden attack button inactive until
		/// OnShowButton clears it.
		/// </summary>
		private bool mHiding;

		private void Awake()
		{
			if (null != this.CD计时)
			{
				this.CD计时.gameObject.SetActive(false);
			}
			if (!SkillBtnAction.mSkillBtnList.Contains(this))
			{
				SkillBtnAction.mSkillBtnList.Add(this);
			}
		}

		private void Start()
		{
			// Refreshes every registered button, not only this one, so buttons started earlier
			// pick up the current skill list too.
			SkillBtnAction.OnUpdateSkillList();
		}

		private bool IsNormal
		{
			get
			{
				return this.槽位 == 技能槽位.普攻;
			}
		}

		private bool IsSkill
		{
			get
			{
				return this.槽位 == 技能槽位.技能1 || this.槽位 == 技能槽位.技能2 || this.槽位 == 技能槽位.技能3;
			}
		}

		private void OnUpdateSkillBtn(bool first)
		{
			if (this.mHiding)
			{
				return;
			}
			PlayerSkillInfo playerSkillInfo = null;
			PlayerSkillInfo[] array = AutoSingleT<SharedPlayerSkillList>.Inst[this.槽位];
			if (array != null)
			{
				if (array.Length == 2)
				{
					playerSkillInfo = array[1];
				}
				else if (array.Length > 0)
				{
					playerSkillInfo = array[0];
				}
			}
			// A slot with no skill hides its button; once inactive, the sprite block below is
			// skipped, so playerSkillInfo is never read while null there.
			if (playerSkillInfo == null && base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(false);
			}
			else if (playerSkillInfo != null && !base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
			if (null != this.按钮 && base.gameObject.activeSelf)
			{
				SkillLuaTable.ValDesc valDesc = SkillLuaTable.Inst[playerSkillInfo.ID];
				if (valDesc != null && !string.IsNullOrEmpty(valDesc.Image))
				{
					this.按钮.normalSprite = valDesc.Image;
					// Hover and pressed states use the image name with ".p" appended.
					this.按钮.hoverSprite = valDesc.Image + ".p";
					this.按钮.pressedSprite = valDesc.Image + ".p";
					this.按钮.disabledSprite = valDesc.Image;
					this.按钮.SetState(UIButtonColor.State.Normal, true);
					if (null != this.精英标记)
					{
						SkillLuaTable.ValDesc advPreSkillData = SkillLuaTable.Inst.GetAdvPreSkillData(playerSkillInfo.ID);
						if (advPreSkillData != null)
						{
							this.精英标记.SetActive(true);
						}
						else
						{
							this.精英标记.SetActive(false);
						}
					}
					if (null != this.临时标记)
					{
						this.临时标记.SetActive(null != this.mTempSkill);
					}
				}
			}
			if (null != this.按钮状态)
			{
				this.按钮状态.fillAmount = 0f;
			}
			// Only a first refresh re-enables the button; later refreshes leave a button disabled
			// by a running cooldown as it is.
			if (first && null != this.按钮)
			{
				this.按钮.isEnabled = true;
			}
		}

		private void GottaTempSkill(TempSkillInfo info)
		{
			this.mTempSkill = info;
			if (null != this.临时标记)
			{
				this.临时标记.SetActive(true);
			}
			this.StartTempSkillTimer();
			base.StartCoroutine(this.DoTempSkill());
		}

		private IEnumerator DoTempSkill()
		{
			// Counts the temporary skill's LostTime down in ticks of at least 0.1 s, subtracting
			// the real elapsed time each tick, e.g. 3 s ends after about 30 ticks.
			float timer = this.mTempSkill.LostTime;
			float tt = 0f;
			while (timer > 0f)
			{
				while (tt < 0.1)
				{
					yield return 0;
					tt += Time.deltaTime;
				}
				timer -= tt;
				tt = 0f;
				this.OnTempSkillTimer(timer);
				// Keeps the slot usable during the temporary skill even if a cooldown had disabled
				// it.
				this.按钮状态.fillAmount = 0f;
				this.按钮.isEnabled = true;
				yield return 0;
			}
			this.mTempSkill = null;
			if (null != this.临时标记)
			{
				this.临时标记.SetActive(false);
			}
			// Restores the normal label style set aside by StartTempSkillTimer.
			this.CD计时.Format = "u_ps_";
			this.CD计时.transform.localScale = Vector3.one;
			this.CD计时.Text = string.Empty;
			this.CD计时.gameObject.SetActive(false);
			yield break;
		}

		public static void OnClearSkillBtns()
		{
			SkillBtnAction.mSkillBtnList.Clear();
		}

		public static void OnUpdateSkillList(bool first)
		{
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				SkillBtnAction.mSkillBtnList[i].OnUpdateSkillBtn(first);
			}
		}

		public static void OnUpdateSkillList()
		{
			SkillBtnAction.OnUpdateSkillList(true);
		}

		public static void ShowAttackButtons()
		{
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				if (SkillBtnAction.mSkillBtnList[i].IsNormal || SkillBtnAction.mSkillBtnList[i].IsSkill)
				{
					SkillBtnAction.mSkillBtnList[i].OnShowButton();
				}
			}
		}

		public static void HideAttackButtons()
		{
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				if (SkillBtnAction.mSkillBtnList[i].IsNormal || SkillBtnAction.mSkillBtnList[i].IsSkill)
				{
					SkillBtnAction.mSkillBtnList[i].OnHideButton();
				}
			}
		}

		public static void OnGottaTempSkill(TempSkillInfo info)
		{
			SkillLuaTable.ValDesc valDesc = SkillLuaTable.Inst[info.ID];
			if (valDesc == null)
			{
				return;
			}
			SkillBtnAction skillBtnAction = null;
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				// Only the first registered button whose slot matches the skill table's slot gets
				// the temporary skill; none matching means it is dropped.
				if (SkillBtnAction.mSkillBtnList[i].槽位 == valDesc.Slot)
				{
					skillBtnAction = SkillBtnAction.mSkillBtnList[i];
					break;
				}
			}
			if (null == skillBtnAction)
			{
				return;
			}
			skillBtnAction.GottaTempSkill(info);
		}

		public static void StartSkillCD(int skillID)
		{
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				PlayerSkillInfo[] array = AutoSingleT<SharedPlayerSkillList>.Inst[SkillBtnAction.mSkillBtnList[i].槽位];
				if (array != null)
				{
					for (int j = 0; j < array.Length; j++)
					{
						// Only active buttons in the three skill slots start a cooldown, and the
						// search stops at the first match.
						if (SkillBtnAction.mSkillBtnList[i].gameObject.activeSelf && SkillBtnAction.mSkillBtnList[i].IsSkill)
						{
							if (array[j].ID == skillID)
							{
								SkillBtnAction.mSkillBtnList[i].StartCDTimer(SkillBtnAction.mSkillBtnList[i].槽位);
								return;
							}
						}
					}
				}
			}
		}

		public static void ResetSkillCD(int skillID)
		{
			for (int i = 0; i < SkillBtnAction.mSkillBtnList.Count; i++)
			{
				PlayerSkillInfo[] array = AutoSingleT<SharedPlayerSkillList>.Inst[SkillBtnAction.mSkillBtnList[i].槽位];
				if (array != null)
				{
					for (int j = 0; j < array.Length; j++)
					{
						// Unlike StartSkillCD, this matches inactive and non-skill buttons too.
						if (array[j].ID == skillID)
						{
							SkillBtnAction.mSkillBtnList[i].OnCDOvered();
							return;
						}
					}
				}
			}
		}

		private void OnSkillBtnPressed()
		{
			H2DLocalPlayerController localPlayerController = H2DLocalPlayerController.LocalPlayerController;
			if (null == localPlayerController)
			{
				return;
			}
			if (this.mTempSkill != null)
			{
				if (localPlayerController.OnSkillActionBtnPress(this.槽位, this.mTempSkill.ID, this.mTempSkill.Lv))
				{
					// StartCDTimer runs while mTempSkill is still set, so it takes the temporary
					// skill's CD from the skill table; clearing it afterwards lets the running
					// DoCDTimer show the countdown.
					this.CD计时.Format = "u_ps_";
					this.CD计时.transform.localScale = Vector3.one;
					base.StopAllCoroutines();
					this.StartCDTimer(this.槽位);
					this.mTempSkill = null;
					if (null != this.临时标记)
					{
						this.临时标记.SetActive(false);
					}
				}
			}
			else
			{
				PlayerSkillInfo[] array = AutoSingleT<SharedPlayerSkillList>.Inst[this.槽位];
				if (array != null && array.Length > 0)
				{
					// Stops any running cooldown or temporary-skill coroutine before the press, so
					// a new cooldown never runs alongside an old one.
					base.StopAllCoroutines();
					if (array.Length == 2)
					{
						if (localPlayerController.OnSkillActionBtnPress(this.槽位, array[1].ID, array[1].Lv))
						{
							this.StartCDTimer(this.槽位);
						}
					}
					else if (localPlayerController.OnSkillActionBtnPress(this.槽位, array[0].ID, array[0].Lv))
					{
						this.StartCDTimer(this.槽位);
					}
				}
			}
		}

		public void StartCDTimer(技能槽位 s)
		{
			if (s != this.槽位 || null == this.CD计时)
			{
				return;
			}
			float num = 0f;
			if (this.mTempSkill != null)
			{
				SkillLuaTable.ValDesc valDesc = SkillLuaTable.Inst[this.mTempSkill.ID];
				// A temporary skill with no table entry or a CD of zero or less starts no timer.
				if (valDesc == null || valDesc.CD <= 0)
				{
					return;
				}
				num = (float)valDesc.CD;
			}
			else
			{
				PlayerSkillInfo[] array = AutoSingleT<SharedPlayerSkillList>.Inst[this.槽位];
				if (array != null && array.Length > 0)
				{
					if (array.Length == 2)
					{
						num = (float)array[1].CD;
					}
					else
					{
						num = (float)array[0].CD;
					}
				}
			}
			switch (s)
			{
			case 技能槽位.技能1:
			case 技能槽位.技能2:
			case 技能槽位.技能3:
				// CD is in milliseconds: 5000 becomes a 5 s countdown. Other slots, such as 普攻,
				// never get a timer.
				base.StartCoroutine(this.DoCDTimer(num * 0.001f));
				break;
			}
		}

		private IEnumerator DoCDTimer(float timer)
		{
			float totalTime = timer;
			this.CD计时.Text = timer.ToString("F1");
			// The setup before the first yield runs during StartCoroutine, so the button is
			// disabled by the time the press handler returns.
			this.按钮状态.fillAmount = 1f;
			this.按钮.isEnabled = false;
			float dotOne = 0.1f;
			if (timer > 0f)
			{
				this.CD计时.gameObject.SetActive(true);
				while (timer > 0f)
				{
					yield return 0;
					dotOne -= Time.deltaTime;
					if (dotOne <= 0f)
					{
						// The overshoot past 0.1 is subtracted as well: frames of 0.04 s reach
						// dotOne = -0.02 on the third frame, removing 0.12 s, the real time
						// passed.
						timer -= 0.1f + Mathf.Abs(dotOne);
						if (this.mTempSkill == null)
						{
							this.CD计时.Text = timer.ToString("F1");
						}
						dotOne = 0.1f;
					}
					if (this.mTempSkill == null)
					{
						// Fill falls from 1 to 0 as timer runs down, e.g. 2.5 of 5 s left gives
						// 0.5; a timer that starts at zero skips straight to OnCDOvered.
						this.按钮状态.fillAmount = timer / totalTime;
					}
					else
					{
						this.按钮状态.fillAmount = 0f;
					}
				}
			}
			this.OnCDOvered();
			yield break;
		}

		private void StartTempSkillTimer()
		{
			if (null != this.CD计时)
			{
				this.CD计时.Format = "u_hx_";
				this.CD计时.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			}
		}

		private void OnTempSkillTimer(float timer)
		{
			if (null != this.CD计时)
			{
				this.CD计时.Text = timer.ToString("f1");
			}
		}

		public void OnCDOvered()
		{
			// Does nothing while a temporary skill is held, so resets and hiding leave its label
			// and coroutine running.
			if (null == this.CD计时 || this.mTempSkill != null)
			{
				return;
			}
			base.StopAllCoroutines();
			this.CD计时.Text = string.Empty;
			this.CD计时.gameObject.SetActive(false);
			this.按钮状态.fillAmount = 0f;
			this.按钮.isEnabled = true;
		}

		public void OnShowButton()
		{
			this.mHiding = false;
			base.gameObject.SetActive(true);
			SkillBtnAction.OnUpdateSkillList();
		}

		public void OnHideButton()
		{
			// Clears any cooldown first, since deactivating the object would otherwise leave the
			// button disabled with a stale label.
			this.OnCDOvered();
			this.mHiding = true;
			base.gameObject.SetActive(false);
		}
	}
}
