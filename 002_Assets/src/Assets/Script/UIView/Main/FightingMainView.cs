/*
 * Runs the in-scene combat HUD. InitView gives up when the base init fails or the local player,
 * their role row or the scene row is missing. Otherwise it lays out the HUD by scene type, hooks
 * trans-point and chat events, fills experience, players, medicine, hosting and buff widgets,
 * requests the radar render texture, and only then sends C2S_SceneReady. Other code then pushes
 * changes through the public On… methods, while coroutines drive countdowns and animations.
 * mPlayerDamageUpdateing and mInMedicineCD keep some coroutines from overlapping, and DestroyImpl
 * removes the event handlers InitView added.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.PVP;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
	public class FightingMainView : UISingleViewFadePanel<FightingMainView>
	{
		/// <summary>
		/// Cleared by DoSwitchDamageCheck once it starts its endless switching loop, so later
		/// OnUpdatePlayersInfo calls do not start a second loop.
		/// </summary>
		private bool mFirstUpdateDamageInfo = true;

        static float LastLoadingTime;
        static float RecordLoadingTime = 0;
        /// <summary>
        /// InitView works out time already spent as t plus the time since this call. Example: t=3
        /// recorded at 100 s and read at 105 s gives 8 s.
        /// </summary>
        public static void RecordLastLoadingTime( float t )
        {
            LastLoadingTime = t;
            RecordLoadingTime = Time.realtimeSinceStartup;
        }

        public UILabel 副本倒计时;
		public UILabel 事件标题;
		public UILabel 事件倒计时;
		public DropedItemViewPanel 战利品面板;
		public UILabel Ping值;
		public GameObject 药品;
		public UIImageLabel 药品CD;
		public SimpleRichText 聊天显示;
		public UILabel 副本名称;
		public UILabel 场景数量;
		public UILabel 副本分配模式;
		/// <summary>
		/// Slot 0 is the local player; slots 1 and up follow PlayerManager.AllObjs in order.
		/// </summary>
		public FightingPlayerInfoItem[] 玩家信息;
		/// <summary>
		/// Slot 0 is the local player; slots 1 and up hold other players sorted by level, highest
		/// first.
		/// </summary>
		public ArenaPlayerInfoItem[] 竞技场玩家;
		public GameObject 副本玩家面板;
		public GameObject 竞技场玩家面板;
		public UISlider 经验条;
		public GameObject 未托管;
		public GameObject 托管中;
		public GameObject 状态按钮;
		public TransPointArrow 传送方向箭头;
		public UIPanel 血瓶指引箭头;
		public UIPanel 聊天区面板;
		public UITexture 小地图;
		public RenderTargetTexture 小地图RT;
		public ArenaStartTimerView 竞技场开始;
		public UILabel 无尽挑战波数;
		public Transform[] 高清放大区域;

		/// <summary>
		/// Re-entry guard for DoUpdatePlayersInfo; calls made while a refresh is pending are
		/// dropped, not queued.
		/// </summary>
		bool mPlayerDamageUpdateing;
		/// <summary>
		/// True only when OnUpdateMedicines placed a medicine icon; gates the low-HP arrow in
		/// OnUpdatePlayersHP.
		/// </summary>
		bool mHasMedicine;
		/// <summary>
		/// Set for the length of a DoMedicineCD run; blocks OnUseMedicine and any second countdown.
		/// </summary>
		bool mInMedicineCD;

		Transform mWaveTrans;

        /// <summary>
        /// Display mode handed to the player info items through Switch and SetParams; toggled every
        /// 5 s and forced false when no other players are present.
        /// </summary>
        bool mLastDamageRatio;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}
			LocalPlayer localPlayer = LocalPlayer.Inst;
			if(localPlayer == null)
			{
				return false;
			}
			RoleLuaTable.ValDesc valDesc = RoleLuaTable.Inst[localPlayer.Job, localPlayer.Lvl];
			if (valDesc == null)
			{
				return false;
			}
			SceneLuaTable.ValDesc valDesc2 = SceneLuaTable.Inst[localPlayer.InSceneID];
			if (valDesc2 == null)
			{
				return false;
			}
			if (NGUI2DRootPanel.IsHHDScreen)
			{
				for (int i = 0; i < 高清放大区域.Length; i++)
				{
					高清放大区域[i].localScale = new Vector3(SharedGlobalParams.HideScreenMainBtnScale, SharedGlobalParams.HideScreenMainBtnScale, SharedGlobalParams.HideScreenMainBtnScale);
				}
			}
			IntroRootTemplate intro = GameObject.FindObjectOfType<IntroRootTemplate>();
			if( intro != null )
			{
				intro.左侧锚点.container = 药品;
				intro.左侧锚点.enabled = true;
			}
			竞技场开始.gameObject.SetActive(false);
			mWaveTrans = 无尽挑战波数.transform;
			// The wave banner's panel starts hidden but is made non-static and opaque so the scale
			// and rotation set by DoForeverWaveAnim are shown.
			var pnl = 无尽挑战波数.transform.parent.GetComponent<UIPanel>();
			无尽挑战波数.transform.parent.gameObject.SetActive(false);
			pnl.widgetsAreStatic = false;
			pnl.alpha = 1;

			// Without an InSceneLogicModel, no events are hooked and the layout by scene type is
			// skipped.
			if (InSceneLogicModel.Inst != null)
			{
				InSceneLogicModel.Inst.OnTransPointEnter += OnTransPointEntered;
				SkillBtnAction.OnUpdateSkillList();
				
				SharedChatMessages.Inst.OnChatOutput += OnChatOutput;

				事件标题.gameObject.SetActive(false);
				// The three PvP-style scene types share attack buttons, the arena name and a
				// countdown, and hide the scene count.
				if( InSceneLogicModel.Inst.SceneType == 场景类型.竞技场
				|| InSceneLogicModel.Inst.SceneType == 场景类型.切磋
				|| InSceneLogicModel.Inst.SceneType == 场景类型.擂台 )
				{
					SkillBtnAction.ShowAttackButtons();

					场景数量.gameObject.SetActive(false);

					副本名称.text = valDesc2.ArenaName;
					未托管.transform.parent.gameObject.SetActive(true);

					float LastTime = LastLoadingTime + Time.realtimeSinceStartup - RecordLoadingTime;

					var t = ConstLuaTable.Inst.IntValue(ConstName.MAX_ARENA_DELAY);
					// Arena time limit in minutes minus time spent loading. Example: limit 5 and 8
					// s elapsed gives 300-8 = 292 s.
					float vLastTime = t * 60f - LastTime;

					BeginCopySceneTimer(vLastTime, 0);

					// Only the arena shows the ranked player panel; the other two types show
					// neither player panel.
					if( InSceneLogicModel.Inst.SceneType == 场景类型.竞技场)
					{
						副本玩家面板.SetActive(false);
						竞技场玩家面板.SetActive(true);
						OnUpdateArenaPlayer();
					}
					else
					{
						竞技场玩家面板.SetActive(false);
						副本玩家面板.SetActive(false);
					}
                }
				else
				{
					竞技场玩家面板.SetActive(false);
					副本玩家面板.SetActive(true);
					//副本类型
					InstanceLuaTable.ValDesc copyDesc = InstanceLuaTable.Inst[localPlayer.InCopySceneID];
					if( copyDesc != null )
					{
						副本名称.text = copyDesc.HorName;
						副本名称.color = InstanceLuaTable.InstTypeColor(copyDesc.InsType);
						switch(copyDesc.InsType)
						{
							case 副本类型.普通副本:
							case 副本类型.精英副本:
							case 副本类型.试炼副本:
							{
								UILabelEffect.公用文字描边.FillLabel(副本名称);
								未托管.transform.parent.gameObject.SetActive(true);
								SkillBtnAction.ShowAttackButtons();

								List<int> usableScenes = new List<int>();
								usableScenes.AddRange(copyDesc.SceneIDs);
								// Shows position as index+1 of the count. Example: SceneIDs
								// [11,12,13] while in scene 12 gives "(2/3)"; a scene missing from
								// the list gives "(0/3)".
								int index = usableScenes.IndexOf(LocalPlayer.Inst.InSceneID);
							    场景数量.text = "(" + (index+1).ToString() + "/" + usableScenes.Count.ToString() + ")";
							    场景数量.gameObject.SetActive(true);
							}
							break;
							case 副本类型.天降财神:
							{
								UILabelEffect.活动副本名描边.FillLabel(副本名称);
								SkillBtnAction.HideAttackButtons();
								未托管.transform.parent.gameObject.SetActive(false);
								场景数量.gameObject.SetActive(false);
							}
							break;
							case 副本类型.无尽挑战:
							{
								UILabelEffect.活动副本名描边.FillLabel(副本名称);
								未托管.transform.parent.gameObject.SetActive(true);
								SkillBtnAction.ShowAttackButtons();
								场景数量.text = "(" + SharedShowStrings.第 + AutoSingleT<SharedActivityInfo>.Inst.ForeverWave + SharedShowStrings.波 + ")";
							    场景数量.gameObject.SetActive(true);
							}
							break;
						}
						// The distribution mode label shows only for non-solo settlement and for
						// types other than 无尽挑战 and 天降财神.
						if (SharedCopyScenesInfo.结算类型 == 副本结算类型.单人 
							|| copyDesc.InsType == 副本类型.无尽挑战 
							|| copyDesc.InsType == 副本类型.天降财神)
						{
							副本分配模式.gameObject.SetActive(false);
						}
						else
						{
							副本分配模式.gameObject.SetActive(true);
							副本分配模式.text = SharedCopyScenesInfo.分配.ToString();
						}
					}
				}
			}
			//初始化数据
			if (localPlayer.ConsumeInfo != null) 
			{
				OnUpdateExp(localPlayer.ConsumeInfo.Exp, valDesc.LvlUpNeedExp);
			}
			OnUpdatePlayersInfo();
			OnUpdateMedicines();
			OnUpdateAutoFught(localPlayer.InAutoFight);
			OnUpdateBuff();

			血瓶指引箭头.widgetsAreStatic = false;
			血瓶指引箭头.alpha = 1;

			var arrowpanel = 传送方向箭头.GetComponent<UIPanel>();
			if (arrowpanel != null)
			{
				arrowpanel.widgetsAreStatic = false;
			}

			聊天区面板.widgetsAreStatic = false;

			UpdateRadarMap();

			战利品面板.面板.alpha = 1;
			战利品面板.面板.widgetsAreStatic = false;

			// The scene-ready message goes out only after the layout and initial data are in
			// place.
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SceneReady>.Create(new object[0]));

			OnEnterArena();

			return true;
		}

		/// <summary>
		/// Deactivating before setting Timer and reactivating gives the start timer a fresh
		/// activation with the new value, even when it was already showing.
		/// </summary>
		public void OnStartTimer(float timer)
		{
			竞技场开始.gameObject.SetActive(false);
			竞技场开始.Timer = timer;
			竞技场开始.gameObject.SetActive(true);
		}

		public void OnUpdateWave(int wave)
		{
			// The count label reads ForeverWave from SharedActivityInfo, while the banner uses the
			// wave argument.
			场景数量.text = "(" + SharedShowStrings.第 + AutoSingleT<SharedActivityInfo>.Inst.ForeverWave + SharedShowStrings.波 + ")";
			无尽挑战波数.text = SharedShowStrings.第.ToString() + wave + SharedShowStrings.波怪物来袭 + "！";
			无尽挑战波数.transform.parent.gameObject.SetActive(true);
			// Stopping by name before starting keeps a single banner animation running; this is
			// why the string form of StartCoroutine is used.
			StopCoroutine("DoForeverWaveAnim");
			StartCoroutine("DoForeverWaveAnim");
		}

		/// <summary>
		/// Grows from 0 to 1 at 2 per second (about 0.5 s) while spinning at 1440° per second. It
		/// then holds at full size for 2 s and shrinks at 4 per second while spinning back, then
		/// hides the panel. The shrink starts from the last grow value, which can be slightly above
		/// 1.
		/// </summary>
		IEnumerator DoForeverWaveAnim()
		{
			mWaveTrans.localScale = Vector3.zero;
			mWaveTrans.localRotation = SharedGlobalParams.IdentityQuat;
			float scale = 0.0f, rota = 0.0f;
			while( scale < 1.0f )
			{
				yield return 0;
				scale += Time.deltaTime * 2;
				rota += Time.deltaTime * 720f * 2;
				mWaveTrans.localScale = new Vector3(scale, scale, scale);
				mWaveTrans.localRotation = Quaternion.Euler(0, 0, rota);
			}
			mWaveTrans.localScale = Vector3.one;
			mWaveTrans.localRotation = SharedGlobalParams.IdentityQuat;

			yield return new WaitForSeconds(2.0f);
			while( scale > 0.0f )
			{
				yield return 0;
				scale -= Time.deltaTime * 4;
				rota -= Time.deltaTime * 720f * 4;
				mWaveTrans.localScale = new Vector3(scale, scale, scale);
				mWaveTrans.localRotation = Quaternion.Euler(0, 0, rota);
			}
			无尽挑战波数.transform.parent.gameObject.SetActive(false);
		}

		protected override bool CheckCanFadeIn()
		{
			// Fading in waits while a FightingPreviewView or FirstFightGuideView instance exists.
			if( FightingPreviewView.Inst != null || FirstFightGuideView.Inst != null )
			{
				return false;
			}

			return base.CheckCanFadeIn();
		}

		public void OnUpdateExp(long now, long max)
		{
			// Example: 250 of 1000 experience fills the bar to 0.25.
			经验条.value = (float)now / max;
		}

		/// <summary>
		/// Rebuilds the medicine slot: removes any old icon, then shows the first medicine ID that
		/// FindItems returns items for. The medicines user setting picks the scan order: true scans
		/// CanUseMedicineIDs from last to first, false from first to last.
		/// </summary>
		public void OnUpdateMedicines()
		{
			mHasMedicine = false;
		    var item = 药品.GetComponentInChildren<IconViewDynamicItem>();
			if(item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
			bool useSameKind = (bool)AutoSingleT<SharedUserConfig>.Inst[UserConfigType.medicines];
			ItemBaseData heroes = null;
			ItemBaseData[] sels;
			if (useSameKind)
			{
				for (int i = SharedItemBag.CanUseMedicineIDs.Count - 1; i >= 0; i--)
				{
					sels = AutoSingleT<SharedItemBag>.Inst.FindItems(SharedItemBag.CanUseMedicineIDs[i]);
					if (sels != null && sels.Length > 0)
					{
						heroes = sels[0];
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < SharedItemBag.CanUseMedicineIDs.Count; i++)
				{
					sels = AutoSingleT<SharedItemBag>.Inst.FindItems(SharedItemBag.CanUseMedicineIDs[i]);
					if (sels != null && sels.Length > 0)
					{
						heroes = sels[0];
						break;
					}
				}
			}
			if (heroes != null)
			{
				item = SharedUIViewData.AddDynamicItemIcon(heroes, 药品.gameObject);
				// Clicks on the icon go to OnUseMedicine.
				item.OnItemGridClick += OnUseMedicine;
				item.SetData(BagType.bag, heroes);
				item.底板.enabled = false;
				mHasMedicine = true;
			}
			// 看看自动用的药水是否在CD中
			for (int i = 0; i < SharedItemBag.CanUseMedicineIDs.Count; i++ )
			{
				float remainedCDSecs = AutoSingleT<SharedItemBag>.Inst.GetItemCD(SharedItemBag.CanUseMedicineIDs[i]);
				if( remainedCDSecs > 0 )
				{
					StartCoroutine(DoMedicineCD(remainedCDSecs));
					break;
				}
			}
		}

		/// <summary>
		/// Sends C2S_UseItem with the item's bag index and stores the item's table CD in
		/// milliseconds in SharedItemBag. It does not start the on-screen countdown; that starts
		/// from OnUpdateMedicines. It always returns false.
		/// </summary>
		bool OnUseMedicine(IconViewItemBase icon, BagType bag, ItemBaseData itemData)
		{
			if (mInMedicineCD)
			{
				return false;
			}
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_UseItem>.Create(new object[] { (int)itemData.index }));

			ItemLuaTable.ValDesc itemDesc = ItemLuaTable.Inst[itemData.id];
			if( itemDesc != null )
			{
				TwoData<int, int>[] itemCDs = { 
					new TwoData<int,int>(itemData.id, (int)(itemDesc.CDSecs * 1000))
					};
				AutoSingleT<SharedItemBag>.Inst.SetItemCDs(itemCDs, 0);

				血瓶指引箭头.gameObject.SetActive(false);
			}
			return false;
		}

		/// <summary>
		/// Shows whole seconds, waits off the fraction first, then ticks once per second. Example:
		/// 3.4 shows 3, waits 0.4 s, then shows 3, 2, 1 a second each and hides after 3.4 s in
		/// total.
		/// </summary>
		IEnumerator DoMedicineCD(float cdTime)
		{
			if (!mInMedicineCD)
			{
				mInMedicineCD = true;
				float timer = cdTime;
				int sec = (int)timer;
				药品CD.gameObject.SetActive(true);
				药品CD.Text = sec.ToString();
				timer -= sec;
				yield return new WaitForSeconds(timer);
				while (sec > 0)
				{
					药品CD.Text = sec.ToString();
					yield return new WaitForSeconds(1.0f);
					sec--;
				}
				药品CD.gameObject.SetActive(false);
				mInMedicineCD = false;
			}
		}

		/// <summary>
		/// Starts the countdown from timer1.
		/// </summary>
		public void BeginCopySceneTimer( float timer1, float timer2 )
		{
			StartCoroutine(DoLifeTimer(timer1));
		}

		/// <summary>
		/// Floors to whole seconds and shows mm:ss once per second down to 00:00. Example: 125.7
		/// shows "02:05" first. A negative input leaves the label untouched.
		/// </summary>
		IEnumerator DoLifeTimer(float timer)
		{
			int secTimer = (int)timer;
			while (secTimer >= 0)
			{
				int min = (int)(secTimer / 60.0f);
				int sec = secTimer - (int)(min * 60.0f);
				副本倒计时.text = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
				yield return new WaitForSeconds(1.0f);
				secTimer--;
			}
		}

		/// <summary>
		/// Converts milliseconds to seconds and restarts the event countdown by name, so a new
		/// event replaces the running one.
		/// </summary>
		public void OnEventTimer(string s, int timerMS)
		{
			事件标题.gameObject.SetActive(true);
			事件标题.text = s;
			var anchor = 事件倒计时.GetComponent<UIAnchor>();
			anchor.enabled = true;
			StopCoroutine("DoEventTimer");
			StartCoroutine("DoEventTimer", timerMS * 0.001f);
		}

		/// <summary>
		/// After a 0.3 s delay, shows the floored time, waits off the fraction, then ticks down to
		/// 00:00 and hides the title. Example: 90500 ms shows "01:30", waits 0.5 s, then counts
		/// down from "01:29".
		/// </summary>
		IEnumerator DoEventTimer(float timer)
		{
			yield return new WaitForSeconds(0.3f);
			int secTimer = (int)timer;
			int min = (int)(secTimer / 60.0f);
			int sec = secTimer - (int)(min * 60.0f);
			事件倒计时.text = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
			yield return new WaitForSeconds(timer - secTimer);
			while (secTimer > 0)
			{
				yield return new WaitForSeconds(1.0f);
				secTimer--;
				min = (int)(secTimer / 60.0f);
				sec = secTimer - (int)(min * 60.0f);
				事件倒计时.text = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
			}
			事件标题.gameObject.SetActive(false);
		}

		void OnOpenBufferView()
		{
			PopupDialogView.Popup(弹框类型.状态列表);
		}

		/// <summary>
		/// Only requests the opposite of the current hosting state; the toggle widgets change
		/// through OnUpdateAutoFught.
		/// </summary>
		void OnAutoFight()
		{
			LocalPlayer localPlayer = LocalPlayer.Inst;
			if (localPlayer.InAutoFight)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_LocalPlayerHosting>.Create(new object[] { false }));
			}
			else
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_LocalPlayerHosting>.Create(new object[] { true }));
			}
		}

		public void OnUpdateAutoFught(bool start)
		{
			未托管.SetActive(!start);
			托管中.SetActive(start);
		}
		#region 战利品
		public void AddDropedItem(int itemID, int count)
		{
			战利品面板.AddItem(itemID, count);
		}
		#endregion
		#region 聊天
		/// <summary>
		/// Shows a message only when its channel matches the selected filter or the filter is 综合; a
		/// null item list becomes an empty one.
		/// </summary>
		void OnChatOutput(ChatMessage msg, bool limited)
		{
			if (msg.Channel == SharedChatMessages.选中筛选频道 || SharedChatMessages.选中筛选频道 == 频道筛选.综合)
			{
				List<ItemBaseData> items = new List<ItemBaseData>();
				if (msg.items != null)
				{
					items.AddRange(msg.items);
				}
				string text = ChatRichTextView.ParseChatMsg(msg, items, false, false);
				聊天显示.SetText(text);
			}
		}
		#endregion

		/// <summary>
		/// ps[0] is the player ID and ps[1] is passed on as a second string. On confirm, a player
		/// in a ring opens the ring room view; otherwise the player function popup opens. It always
		/// returns true.
		/// </summary>
		public bool OnPopupPlayerFuncs(弹框按钮 t, params object[] ps)
		{
			if (t == 弹框按钮.确认)
			{
				string id = ps[0] as string;
				Player find = AutoSingleT<PlayerManager>.Inst.FindPlayer(id);
				if (find != null && find.BaseInfo != null && find.BaseInfo.InRing)
				{
					RingRoomView ring = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面);
					ring.BindPlayer(find);
				}
				else
				{
					PopupDialogView.Popup(弹框类型.玩家功能列表, gameObject, ps[0] as string, ps[1] as string);
				}
			}
			return true;
		}

		/// <summary>
		/// Arena only. Slot 0 gets the local player and later slots get other players sorted by
		/// level, highest first; spare slots are hidden. Example: 2 others and 4 slots shows slots
		/// 1–2 and hides slot 3. List.Sort is unstable, so players with equal levels may come in
		/// any order.
		/// </summary>
		public void OnUpdateArenaPlayer()
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场)
			{
				return ;
			}
			List<Player> list = new List<Player>();
			list.AddRange(AutoSingleT<PlayerManager>.Inst.AllObjs);
			list.Sort((Player p1, Player p2) =>
				{
					if (p1.Lvl < p2.Lvl)
					{
						return 1;
					}
					else if (p1.Lvl > p2.Lvl)
					{
						return -1;
					}
					return 0;
				});
			竞技场玩家[0].SetParams(LocalPlayer.Inst);
			for (int i = 1; i < 竞技场玩家.Length; i++)
			{
				int arenaPlayerIndex = i - 1;
				if (arenaPlayerIndex >= list.Count)
				{
					竞技场玩家[i].gameObject.SetActive(false);
				}
				else
				{
					竞技场玩家[i].gameObject.SetActive(true);
					竞技场玩家[i].SetParams(list[arenaPlayerIndex]);
				}
			}
		}

		/// <summary>
		/// Outside the PvP types, the search covers every slot, including the local player's. In
		/// the arena it starts at slot 1, so slot 0 is not updated here.
		/// </summary>
		public void OnUpdatePlayersHP(string id, int old, int hp, int maxHP)
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场 && InSceneLogicModel.Inst.SceneType != 场景类型.切磋 && InSceneLogicModel.Inst.SceneType != 场景类型.擂台)
			{
				for (int i = 0; i < 玩家信息.Length; i++)
				{
					if (玩家信息[i].PlayerID == id)
					{
						玩家信息[i].UpdateHP(hp, maxHP);
						break;
					}
				}
			}
			else if (InSceneLogicModel.Inst.SceneType == 场景类型.竞技场)
			{
				for (int i = 1; i < 竞技场玩家.Length; i++)
				{
					if (竞技场玩家[i].PlayerID == id)
					{
						竞技场玩家[i].UpdateHP(hp, maxHP);
						break;
					}
				}
			}
			// 低时补血提示补血
			if (mHasMedicine && LocalPlayer.Inst.Lvl <= 20 && LocalPlayer.Inst.ActorID == id)
			{
				float oldHP = (float)old / (float)maxHP;
				float nowHP = (float)hp / (float)maxHP;
				if (oldHP > 0.3f && nowHP < 0.3f)
				{
					血瓶指引箭头.gameObject.SetActive(true);
					StartCoroutine(DoArrowTimer());
				}
			}
		}
		/// <summary>
		/// Hides the medicine arrow after 10 s; OnUseMedicine can hide it sooner.
		/// </summary>
		IEnumerator DoArrowTimer()
		{
			yield return new WaitForSeconds(10f);
			血瓶指引箭头.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unlike the HP update, the arena search here includes slot 0.
		/// </summary>
		public void OnUpdatePlayersLv(string id, int lv)
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场 && InSceneLogicModel.Inst.SceneType != 场景类型.切磋 && InSceneLogicModel.Inst.SceneType != 场景类型.擂台)
			{
				for (int i = 0; i < 玩家信息.Length; i++)
				{
					if (玩家信息[i].PlayerID == id)
					{
						玩家信息[i].UpdateLv(lv);
						break;
					}
				}
			}
			else if (InSceneLogicModel.Inst.SceneType == 场景类型.竞技场)
			{
				for (int i = 0; i < 竞技场玩家.Length; i++)
				{
					if (竞技场玩家[i].PlayerID == id)
					{
						竞技场玩家[i].UpdateLv(lv);
						break;
					}
				}
			}
		}

		public void OnUpdatePlayersInfo()
		{
			StartCoroutine(DoUpdatePlayersInfo());

			if (mFirstUpdateDamageInfo)
			{
				StartCoroutine(DoSwitchDamageCheck());
			}
		}

		/// <summary>
		/// Does nothing in the PvP types. Otherwise it flips the display mode every 5 s while other
		/// players exist, applying it to slot 0 and to every active later slot.
		/// </summary>
		IEnumerator DoSwitchDamageCheck()
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场 && InSceneLogicModel.Inst.SceneType != 场景类型.切磋 && InSceneLogicModel.Inst.SceneType != 场景类型.擂台)
			{
				mFirstUpdateDamageInfo = false;
				while (true)
				{
					yield return new WaitForSeconds(5f);
					var pls = AutoSingleT<PlayerManager>.Inst.AllObjs;
					if( pls.Length <= 0 )
					{
						mLastDamageRatio = false;
					}
					else
					{
						mLastDamageRatio = !mLastDamageRatio;
					}
					玩家信息[0].Switch(mLastDamageRatio);
					for (int i = 1; i < 玩家信息.Length; i++)
					{
						if( 玩家信息[i].gameObject.activeSelf)
						{
							玩家信息[i].Switch(mLastDamageRatio);
						}
					}
				}
			}
		}

		/// <summary>
		/// Waits one frame, then gathers the local player plus as many others as there are slots;
		/// players beyond the slots are left out of the total. Each share is floored to a percent,
		/// and the last player gets the remainder, so the shares add up to 100. Example: damages
		/// 1,1,1 give 33, 33, 34. Zero total damage gives 0 for everyone.
		/// </summary>
		IEnumerator DoUpdatePlayersInfo()
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场 && InSceneLogicModel.Inst.SceneType != 场景类型.切磋 && InSceneLogicModel.Inst.SceneType != 场景类型.擂台 && !mPlayerDamageUpdateing)
			{
				mPlayerDamageUpdateing = true;
				yield return 0;
				LocalPlayer lp = LocalPlayer.Inst;
				long totalDam = 0;
				List<string> ids = new List<string>();
				List<string> names = new List<string>();
				List<int> lvs = new List<int>();
				List<int> hps = new List<int>();
				List<int> maxHPs = new List<int>();
				List<long> damages = new List<long>();
				ids.Add(lp.ActorID);
				names.Add(lp.ActorName);
				lvs.Add(lp.Lvl);
				hps.Add(lp.BaseInfo.HP);
				maxHPs.Add(lp.BaseInfo.MaxHP);
				damages.Add(lp.BaseInfo.Damage);
				totalDam += lp.BaseInfo.Damage;
				玩家信息[0].gameObject.SetActive(true);
				Player[] pls = AutoSingleT<PlayerManager>.Inst.AllObjs;
				for (int i = 1; i < 玩家信息.Length; i++)
				{
					int pi = i - 1;
					if (i <= pls.Length)
					{
						玩家信息[i].gameObject.SetActive(true);
						ids.Add(pls[pi].ActorID);
						names.Add(pls[pi].ActorName);
						lvs.Add(pls[pi].Lvl);
						hps.Add(pls[pi].BaseInfo.HP);
						maxHPs.Add(pls[pi].BaseInfo.MaxHP);
						damages.Add(pls[pi].BaseInfo.Damage);
						totalDam += pls[pi].BaseInfo.Damage;
					}
					else
					{
						玩家信息[i].gameObject.SetActive(false);
					}
				}
				//计算比例
				int oneRatio = 100;
				if (ids.Count <= 1)
				{
					mLastDamageRatio = false;
				}
				for (int i = 0; i < ids.Count; i++)
				{
					float rotia = 0;
					if (totalDam != 0)
					{
						rotia = (float)((double)damages[i] / (double)totalDam);
					}
					int rt = (int)(rotia * 100);
					if (i == ids.Count - 1)
					{
						rt = oneRatio;
					}

					if (totalDam == 0)
					{
					    rt = 0;
					}

					oneRatio -= rt;

					玩家信息[i].SetParams(mLastDamageRatio, ids[i], names[i], lvs[i], hps[i], maxHPs[i], damages[i], rt);
				}
				mPlayerDamageUpdateing = false;
			}
		}

		public void OnUpdatePing(float time)
		{
			// Converts seconds to milliseconds. A negative value shows "9999ms" in red. Below 100
			// ms is green, 100–199 yellow and anything else red. Example: 0.15 s shows 150ms in
			// yellow.
			int ms = (int)(time * 1000f);
			if (ms < 0)
			{
				Ping值.text = "9999ms";
			}
			else
			{
				Ping值.text = ms.ToString() + "ms";
			}
			if (ms >= 0 && ms < 100)
			{
				Ping值.color = Color.green;
			}
			else if (ms >= 100 && ms < 200)
			{
				Ping值.color = Color.yellow;
			}
			else
			{
				Ping值.color = Color.red;
			}
		}

		public void OnUpdateBuff()
		{
			// The status button shows only when BufferList is not empty; titles are refreshed from
			// the same list.
			var dict = LocalPlayer.Inst.BufferList;
			if (dict.Count > 0)
			{
				状态按钮.SetActive(true);
			}
			else
			{
				状态按钮.SetActive(false);
			}
			//主角称号
			LocalPlayer.Inst.UpdateTitles(dict);
		}


        void OnTransPointEntered(SceneTransPoint obj)
        {
            传送方向箭头.gameObject.SetActive(true);
            传送方向箭头.OnStartArrow(obj);
        }

		#region 小地图
        /// <summary>
        /// Reuses the existing radar texture if there is one; otherwise requests one at the
        /// minimap's size and hooks its ready and destroyed events.
        /// </summary>
        void UpdateRadarMap()
        {
            if (小地图RT != null)
            {
                RenderTargetManager.TextureChangeParams(小地图RT);
            }
            else
            {
                小地图RT = RenderTargetManager.BeginTexture(RTClientType.radar_map, 小地图.width, 小地图.height);
                小地图RT.OnReadyed += OnRenderTexReadyed;
                小地图RT.OnDestroyed += OnRenderTexDestroyed;
            }
        }

		void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            小地图.mainTexture = rt;
            小地图.alpha = 1;
			小地图.gameObject.SetActive(true);
        }

		/// <summary>
		/// Dropping the reference makes the next UpdateRadarMap request a new texture. The null
		/// check covers a minimap widget that Unity has already destroyed.
		/// </summary>
		void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            小地图RT = null;
            if (null != 小地图)
            {
                小地图.alpha = 0;
            	小地图.gameObject.SetActive(false);
            }
        }
		#endregion

		#region chat btn
		/// <summary>
		/// Raises the chat panel just above layer and the text panel one above that, then returns
		/// the old depth, or 0 when there is no panel. Example: layer 10 gives depths 11 and 12.
		/// </summary>
		public int ChatBtnToTop(int layer)
		{
			if (null == 聊天区面板)
			{
				return 0;
			}
			int result = 聊天区面板.depth;
			聊天区面板.depth = layer + 1;
			UIPanel p = 聊天显示.GetComponentInParent<UIPanel>();
			if (null != p)
			{
				p.depth = 聊天区面板.depth + 1;
			}
			return result;
		}
		/// <summary>
		/// Puts the chat panel at layer and keeps the text panel one above it.
		/// </summary>
		public void ResetChatBtnLayer(int layer)
		{
			if (null == 聊天区面板)
			{
				return;
			}
			聊天区面板.depth = layer;
			UIPanel p = 聊天显示.GetComponentInParent<UIPanel>();
			if (null != p)
			{
				p.depth = 聊天区面板.depth + 1;
			}
		}
		#endregion

		#region Arena
		/// <summary>
		/// Arena only: refreshes the alive count at once and then every second.
		/// </summary>
		void OnEnterArena()
		{
			if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场)
			{
				return;
			}
			场景数量.gameObject.SetActive(true);
			InvokeRepeating("DoUpdateArenaCharaCount", 0, 1);
		}
		/// <summary>
		/// Counts other players who are alive plus the local player if alive.
		/// </summary>
		void DoUpdateArenaCharaCount()
		{
			PlayerManager pm = AutoSingleT<PlayerManager>.Inst;
			Player[] pls = pm.AllObjs;
			int now = 0;
			for (int i = 0; i < pls.Length; i++)
			{
				if (pls[i].Alive)
				{
					now++;
				}
			}
			if (LocalPlayer.Inst.Alive)
			{
				now++;
			}
			场景数量.text = SharedShowStrings.存活玩家 + "：" + now.ToString();
		}
		#endregion

		/// <summary>
		/// Stops the local player at their current position when a controller is attached.
		/// </summary>
		void OnDisable()
		{
			LocalPlayer lp = LocalPlayer.Inst;
			if (null != lp.Controller)
			{
				lp.OnStopMove(lp.CtrlTrans.position, true);
			}
		}

		/// <summary>
		/// Removes the event handlers InitView added and clears the skill buttons.
		/// </summary>
		protected override void DestroyImpl()
		{
			if (InSceneLogicModel.Inst != null)
			{
				InSceneLogicModel.Inst.OnTransPointEnter -= OnTransPointEntered;
			}

			SharedChatMessages.Inst.OnChatOutput -= OnChatOutput;

			SkillBtnAction.OnClearSkillBtns();
		}
	}

}
