/*
 * Runs the main non-combat HUD panel. InitView sets up the panel: it scales the marked areas on
 * high-resolution screens, subscribes to shared chat and offline-time events, and builds the
 * message-stack buttons. It also fills the experience bar, line label, mail badge, buff button and
 * radar map, tells the server the scene is ready, and may open dialogs for stored offline time.
 * The public OnUpdate* methods are called from outside to sync badges and labels from shared
 * singletons. Guide highlights clone one HUD button onto a panel drawn above the 任务指引锁屏 mask and
 * move the tweened 指引箭头 onto it. ResetMaskTopBtnPanel undoes every clone. DestroyImpl drops the
 * two event subscriptions made in InitView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Setting;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.Task;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    /// <summary>
    /// Single-instance fade panel. Static methods reach the live view through Inst and check it for
    /// null first, so they can run while no view exists.
    /// </summary>
    public class NoFightMainView : UISingleViewFadePanel<NoFightMainView>
    {
        public SimpleRichText 聊天显示;
        public UILabel 邮件数量;
        public GameObject 消息栈模板;
        public UIWidget 换线按钮;
        public UIWidget 寻路按钮;
        public GameObject 首冲按钮;
        public UILabel 在线礼包倒计时;
        public UISlider 经验条;
        public UILabel 所在线;
        public Transform 指引箭头;
        public TweenPosition 指引箭头动画;
        public GameObject 任务指引锁屏;
        public UITexture 任务指引蒙版;
        public GameObject 不可领在线奖励;
        public GameObject 可领取在线奖励;
        public UILabel Ping值;
        public GameObject 状态按钮;
        public GameObject 任务按钮;
        public GameObject 技能按钮;
        public GameObject 日常按钮;
        public GameObject 活动按钮;
        public GameObject 竞技场按钮;
        public GameObject 副本按钮;
        public GameObject 修炼按钮;
        public GameObject 角色按钮红点;
        public GameObject 背包按钮红点;
        public GameObject 技能按钮红点;
        public GameObject 任务按钮红点;
        public GameObject 任务按钮红点2;
        public GameObject 副本按钮红点;
        public GameObject 社交按钮红点;
        public GameObject 活动按钮红点;
        public GameObject 日常按钮红点;
        public GameObject 聊天按钮红点;
        public GameObject 修炼按钮红点;
        public GameObject 竞技场按钮特效;
        public UIPanel 聊天区面板;
        public UITexture 小地图;
        public RenderTargetTexture 小地图RT;
        public GameObject 新内容按钮;
        public GameObject 摆擂按钮;
        /// <summary>
        /// Each of these is scaled uniformly by SharedGlobalParams.HideScreenMainBtnScale in
        /// InitView, but only when NGUI2DRootPanel.IsHHDScreen is true.
        /// </summary>
        public Transform[] 高清放大区域;
        /// <summary>
        /// Online-gift state is static so OnUpdateOnlineGift can record it with no view open. This
        /// field holds the delay in seconds passed to that call.
        /// </summary>
        private static float LastOnlineGiftTimer;
        /// <summary>
        /// Set to realtimeSinceStartup minus LogicModel.LOADSCENE_TIME when the gift is recorded.
        /// DoTimerOnlineGift subtracts it from the current time to get the elapsed time.
        /// </summary>
        private static float OnlineGiftTimerStartTime;
        /// <summary>
        /// Written from outside and read by OnUpdateMailCount. Values below 1 hide the badge, and
        /// values above 9 show as "9+".
        /// </summary>
        public static int NoReadableCountMailCount;
        /// <summary>
        /// A value of -1 makes OnUpdateOnLineGift hide the whole gift widget. Any other value is
        /// also the item ID that OnGetOnlineAward looks up.
        /// </summary>
        private static int LastOnlineGiftID;
        /// <summary>
        /// True while the countdown loop runs. OnGetOnlineAward reads it to choose between showing
        /// the gift details and claiming the gift.
        /// </summary>
        private bool mOnlineGiftTimering;
        /// <summary>
        /// The seven panels below belong to button clones made by OnUpdateGuide or OnMaskScreen.
        /// They are null when no highlight exists, and ResetMaskTopBtnPanel destroys and clears
        /// them.
        /// </summary>
        private UIPanel 任务按钮面板;
        private UIPanel 技能按钮面板;
        private UIPanel 日常按钮面板;
        private UIPanel 活动按钮面板;
        private UIPanel 竞技场按钮面板;
        private UIPanel 副本按钮面板;
        private UIPanel 修炼按钮面板;
        /// <summary>
        /// Holds at most one button per 消息栈类型, laid out left to right from the position of 消息栈模板 by
        /// OnUpdateMessageBtn.
        /// </summary>
        public List<MessageStackButton> 消息栈 = new List<MessageStackButton>();

        protected override bool InitView()
        {
            // The base setup must succeed first. Returning false skips all HUD wiring below.
            if (!base.InitView())
            {
                return false;
            }

            if (NGUI2DRootPanel.IsHHDScreen)
            {
                for (int i = 0; i < this.高清放大区域.Length; i++)
                {
                    this.高清放大区域[i].localScale = new Vector3(SharedGlobalParams.HideScreenMainBtnScale, SharedGlobalParams.HideScreenMainBtnScale, SharedGlobalParams.HideScreenMainBtnScale);
                }
            }

            // Searches the whole scene for the template. If one is found, its left anchor is
            // pointed at 摆擂按钮 and enabled.
            IntroRootTemplate template = UnityEngine.Object.FindObjectOfType<IntroRootTemplate>();
            if (null != template)
            {
                template.左侧锚点.container = this.摆擂按钮;
                template.左侧锚点.enabled = true;
            }

            // Paired with the removal in DestroyImpl, so each view instance adds exactly one
            // handler.
            AutoSingleT<SharedChatMessages>.Inst.OnChatOutput +=
                new SharedChatMessages.EventHandler(this.OnChatOutput);

            // Walks every 消息栈类型 from 房间 up to, but not including, max. Each type that has a
            // dictionary gets a button sized to its entry count, and a count of zero removes the
            // button instead.
            for (消息栈类型 type = 消息栈类型.房间; type < 消息栈类型.max; type++)
            {
                Dictionary<string, TwoData<string, byte>> dictionary = AutoSingleT<SharedMessageBtns>.Inst[type];
                if (dictionary != null && null != Inst)
                {
                    OnUpdateMessageBtn(type, dictionary.Count, Inst.消息栈, Inst.消息栈模板);
                }
            }

            // Forces the panel fully visible and non-static, so NGUI keeps refreshing its widgets'
            // transforms after later changes.
            UIPanel panel = this.新内容按钮.GetComponent<UIPanel>();
            if (null != panel)
            {
                panel.alpha = 1f;
                panel.widgetsAreStatic = false;
            }

            this.指引箭头.gameObject.SetActive(false);

            this.任务指引蒙版.mainTexture = SingletonMBT<UIResourceManager>.Inst.WhiteBlockTex;

            // The bar ratio is current exp over the level-up need for the player's job and level.
            // With no ConsumeInfo, exp stays 0 and the bar shows empty.
            LocalPlayer player = LocalPlayer.Inst;
            RoleLuaTable.ValDesc valDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
            long exp = 0L;
            if (player.ConsumeInfo != null)
            {
                exp = player.ConsumeInfo.Exp;
            }

            OnUpdateExp(exp, valDesc.LvlUpNeedExp);

            // The label is the line ID followed by the 线 display string.
            this.所在线.text = string.Concat(player.InLineID.ToString(),SharedShowStrings.线.ToString());

            // The countdown label starts hidden. The coroutine is started by name because later
            // code stops it with StopCoroutine("DoTimerOnlineGift"), which only matches coroutines
            // started by string.
            this.在线礼包倒计时.gameObject.SetActive(false);
            StartCoroutine("DoTimerOnlineGift");

            this.OnUpdateMailCount();

            SharedOfflineExpInfo timer = AutoSingleT<SharedOfflineExpInfo>.Inst;
            // Subscribes for later changes, then calls the handler once with the current times so
            // the badge is correct from the first frame.
            AutoSingleT<SharedOfflineExpInfo>.Inst.OnTimeChanged +=
                new SharedOfflineExpInfo.TimeEventHandler(this.OnUpdateOfflineExp);
            this.OnUpdateOfflineExp(timer.Time, timer.VIPTime);

            // Runs a full guide pass with the mask allowed. See OnUpdateGuide for the level rules.
            OnUpdateGuide(true, true);

            this.OnUpdateBuff();

            this.聊天区面板.widgetsAreStatic = false;

            UpdateRadarMap();

            OnUpdateFirstRechargeState();

            // Sent after the HUD is wired up, telling the server the client has finished loading
            // the scene.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SceneReady>.Create());

            // The daily badge lights if either login gifts or vit gifts can be claimed.
            bool b = Day2DayView.CanRewardLoginGifts();
            b |= Day2DayView.CanRewardVitGifts();
            OnUpdateCanRewardD2D(b);
            OnUpdateGuideBtn();
            // When the previous scene was the arena, the arena view is opened again on return.
            if (InSceneLogicModel.Inst.PreSceneType == 场景类型.竞技场)
            {
                SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
            }

            // Stored offline time is handled once per entry. A value of 600 or more also opens the
            // 修炼 popup, and any positive value triggers GetOfflineExp. The field is then zeroed so
            // the next InitView does nothing.
            int tmpStoreOffLineTime = LocalPlayer.Inst.OfflineWorksTime;
            if (tmpStoreOffLineTime > 0)
            {
                if (tmpStoreOffLineTime >= 600)
                {
                    PopupDialogView.Popup(弹框类型.修炼);//打开修炼
                }

                OfflineExpView.GetOfflineExp();
                LocalPlayer.Inst.OfflineWorksTime = 0;
            }
            return true;
        }

        /// <summary>
        /// t and vt are compared in seconds against OEXP_MAX_HOUR times 3600. For example, a limit
        /// of 8 gives 28800, and t = 30000 counts. vt counts only when the current VIP level's
        /// OfflineExpRate is above zero. The badge shows if either one counts.
        /// </summary>
        public void OnUpdateOfflineExp(int t, int vt)
        {
            int maxHour = ConstLuaTable.Inst.IntValue(ConstName.OEXP_MAX_HOUR);
            maxHour = (maxHour * 3600);
            int num = 0;
            if (t >= maxHour)
            {
                num++;
            }

            if (vt >= maxHour)
            {
                int lv = AutoSingleT<SharedVipInfo>.Inst.VipLv;
                VIPLuaTable.ValDesc valDesc = VIPLuaTable.Inst[(byte)lv];
                if (valDesc != null && valDesc.OfflineExpRate > 0f)
                {
                    num++;
                }
            }

            this.修炼按钮红点.SetActive(num > 0);
        }

        /// <summary>
        /// The new-content button shows only while SharedGuideList has at least one entry.
        /// </summary>
        public void OnUpdateGuideBtn()
        {
            if (AutoSingleT<SharedGuideList>.Inst.GuideList.Count > 0)
            {
                this.新内容按钮.SetActive(true);
            }
            else
            {
                this.新内容按钮.SetActive(false);
            }
        }

        /// <summary>
        /// Always clears any previous highlight, the arrow and the mask first, so b = false just
        /// removes the guide. With b true, the level decides the outcome. Level 10 gets a
        /// task-button clone and arrow, hidden after 8 seconds with no mask. Level 5 keeps the
        /// arrow and shows the mask if beMask is set and no WelcomeDialog exists. Level 20 shows
        /// nothing.
        /// </summary>
        public void OnUpdateGuide(bool b, bool beMask)
        {
            StopCoroutine("DoWaitArrow");
            ResetMaskTopBtnPanel();
            this.指引箭头.gameObject.SetActive(false);
            this.任务指引锁屏.SetActive(false);
            if (b)
            {
                int lvl = LocalPlayer.Inst.Lvl;
                if (null != this.指引箭头 && lvl <= 15)
                {
                    UIPanel maskPanel = this.任务指引锁屏.GetComponent<UIPanel>();
                    maskPanel.alpha = 1f;
                    Transform taskTrans = this.任务按钮.transform;
                    GameObject go2 = UnityEngine.Object.Instantiate(this.任务按钮) as GameObject;
                    Transform t2 = go2.transform;
                    // The clone's child with this name becomes 任务按钮红点2, so OnUpdateCanRewardTask
                    // also lights the badge on the clone.
                    Transform jiaobiaoTransform = t2.FindChild("Sprite (jiaobiao)");
                    this.任务按钮红点2 = jiaobiaoTransform.gameObject;
                    // The clone copies the original's parent and local transform, so it sits
                    // exactly over the real button.
                    t2.parent = taskTrans.parent;
                    t2.localPosition = taskTrans.localPosition;
                    t2.localScale = taskTrans.localScale;
                    t2.localRotation = taskTrans.localRotation;
                    // Giving the clone its own panel one depth above the mask panel makes it draw
                    // above the mask and stay clickable.
                    this.任务按钮面板 = go2.AddComponent<UIPanel>();
                    this.任务按钮面板.depth = maskPanel.depth + 1;
                    // The arrow moves onto the clone panel and tweens along x from -60 to -100,
                    // starting at -60.
                    this.指引箭头.parent = this.任务按钮面板.transform;
                    this.指引箭头动画.from = new Vector3(-60f, 0f, 0f);
                    this.指引箭头动画.to = new Vector3(-100f, 0f, 0f);
                    this.指引箭头.localPosition = new Vector3(-60f, 0f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                    this.指引箭头.gameObject.SetActive(true);
                }

                // Above level 7, DoWaitArrow hides the arrow after 8 seconds. At level 7 or below,
                // the arrow stays until the next reset.
                if (lvl > 7)
                {
                    StartCoroutine("DoWaitArrow");
                }
                else if (beMask && (null == WelcomeDialog.Inst))
                {
                    this.任务指引锁屏.SetActive(true);
                    UIPanel maskPanel = this.任务指引锁屏.GetComponent<UIPanel>();
                    maskPanel.alpha = 1f;
                    UITexture maskTexture = this.任务指引锁屏.GetComponentInChildren<UITexture>();
                    // The mask texture gets alpha 0.78, so the scene stays partly visible behind
                    // the mask.
                    maskTexture.alpha = 0.78f;
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly: each clone is destroyed only when its field is non-null, and
        /// then the field is cleared.
        /// </summary>
        private void ResetMaskTopBtnPanel()
        {
            StopCoroutine("DoWaitArrow");
            this.指引箭头.gameObject.SetActive(false);
            // The arrow must be moved back under the original 任务按钮 before the clones are
            // destroyed. Unity destroys children with their parent, so otherwise the arrow would
            // go with its clone.
            this.指引箭头.parent = 任务按钮.transform;
            if (null != 任务按钮面板)
            {
                Destroy(任务按钮面板.gameObject);
                任务按钮面板 = null;
                // This badge reference pointed into the destroyed task clone, so it is cleared
                // with it.
                任务按钮红点2 = null;
            }

            if (null != 技能按钮面板)
            {
                Destroy(技能按钮面板.gameObject);
                技能按钮面板 = null;
            }

            if (null != 日常按钮面板)
            {
                Destroy(日常按钮面板.gameObject);
                日常按钮面板 = null;
            }

            if (null != 活动按钮面板)
            {
                Destroy(活动按钮面板.gameObject);
                活动按钮面板 = null;
            }

            if (null != 竞技场按钮面板)
            {
                Destroy(竞技场按钮面板.gameObject);
                竞技场按钮面板 = null;
            }

            if (null != 副本按钮面板)
            {
                Destroy(副本按钮面板.gameObject);
                副本按钮面板 = null;
            }

            if (null != 修炼按钮面板)
            {
                Destroy(修炼按钮面板.gameObject);
                修炼按钮面板 = null;
            }

            this.任务指引锁屏.SetActive(false);
        }

        /// <summary>
        /// Replaces any current highlight with a clone of the button that matches the guide type,
        /// placed one depth above the mask. The arrow sits 60 units off the clone on the left for
        /// skill and copy, below for daily, activity and arena, or on the right for 修炼. The tween
        /// carries it out to 100 units. For a GuideType with no case, the mask and arrow still
        /// show, but the arrow stays under the original 任务按钮 at its previous local transform.
        /// </summary>
        public void OnMaskScreen(GuideType t)
        {
            ResetMaskTopBtnPanel();
            this.任务指引锁屏.SetActive(true);
            UIPanel maskPanel = this.任务指引锁屏.GetComponent<UIPanel>();
            maskPanel.alpha = 1f;
            switch (t)
            {
                case GuideType.主动技能升级:
                case GuideType.被动技能解锁:
                case GuideType.技能进阶:
                {
                    Transform skillTrans = this.技能按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.技能按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = skillTrans.parent;
                    t2.localPosition = skillTrans.localPosition;
                    t2.localScale = skillTrans.localScale;
                    t2.localRotation = skillTrans.localRotation;
                    this.技能按钮面板 = go.AddComponent<UIPanel>();
                    this.技能按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.技能按钮面板.transform;
                    this.指引箭头动画.from = new Vector3(-60f, 0f, 0f);
                    this.指引箭头动画.to = new Vector3(-100f, 0f, 0f);
                    this.指引箭头.localPosition = new Vector3(-60f, 0f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                    break;
                }
                case GuideType.累计登录领取:
                case GuideType.活跃度完成:
                {
                    Transform d2dTrans = this.日常按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.日常按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = d2dTrans.parent;
                    t2.localPosition = d2dTrans.localPosition;
                    t2.localScale = d2dTrans.localScale;
                    t2.localRotation = d2dTrans.localRotation;
                    this.日常按钮面板 = go.AddComponent<UIPanel>();
                    this.日常按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.日常按钮面板.transform;
                    // Vertical offset: the tween runs along y from -60 to -100, with rotation
                    // QuayRoatZ180.
                    this.指引箭头动画.from = new Vector3(0f, -60f, 0f);
                    this.指引箭头动画.to = new Vector3(0f, -100f, 0f);
                    this.指引箭头.localPosition = new Vector3(0f, -60f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ180;
                    break;
                }
                case GuideType.无尽挑战开启:
                case GuideType.天降财神开启:
                case GuideType.限时活动:
                {
                    Transform acTrans = this.活动按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.活动按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = acTrans.parent;
                    t2.localPosition = acTrans.localPosition;
                    t2.localScale = acTrans.localScale;
                    t2.localRotation = acTrans.localRotation;
                    this.活动按钮面板 = go.AddComponent<UIPanel>();
                    this.活动按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.活动按钮面板.transform;
                    this.指引箭头动画.from = new Vector3(0f, -60f, 0f);
                    this.指引箭头动画.to = new Vector3(0f, -100f, 0f);
                    this.指引箭头.localPosition = new Vector3(0f, -60f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ180;
                    break;
                }
                case GuideType.竞技场开启:
                {
                    Transform arenaTrans = this.竞技场按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.竞技场按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = arenaTrans.parent;
                    t2.localPosition = arenaTrans.localPosition;
                    t2.localScale = arenaTrans.localScale;
                    t2.localRotation = arenaTrans.localRotation;
                    this.竞技场按钮面板 = go.AddComponent<UIPanel>();
                    this.竞技场按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.竞技场按钮面板.transform;
                    this.指引箭头动画.from = new Vector3(0f, -60f, 0f);
                    this.指引箭头动画.to = new Vector3(0f, -100f, 0f);
                    this.指引箭头.localPosition = new Vector3(0f, -60f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ180;
                    break;
                }
                case GuideType.可完成的精英副本:
                case GuideType.可完成的试练副本:
                {
                    Transform copySceneTrans = this.副本按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.副本按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = copySceneTrans.parent;
                    t2.localPosition = copySceneTrans.localPosition;
                    t2.localScale = copySceneTrans.localScale;
                    t2.localRotation = copySceneTrans.localRotation;
                    this.副本按钮面板 = go.AddComponent<UIPanel>();
                    this.副本按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.副本按钮面板.transform;
                    this.指引箭头动画.from = new Vector3(-60f, 0f, 0f);
                    this.指引箭头动画.to = new Vector3(-100f, 0f, 0f);
                    this.指引箭头.localPosition = new Vector3(-60f, 0f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                    break;
                }
                case GuideType.自动修炼:
                {
                    Transform autoMagicTrans = this.修炼按钮.transform;
                    GameObject go = UnityEngine.Object.Instantiate(this.修炼按钮) as GameObject;
                    Transform t2 = go.transform;
                    t2.parent = autoMagicTrans.parent;
                    t2.localPosition = autoMagicTrans.localPosition;
                    t2.localScale = autoMagicTrans.localScale;
                    t2.localRotation = autoMagicTrans.localRotation;
                    this.修炼按钮面板 = go.AddComponent<UIPanel>();
                    this.修炼按钮面板.depth = maskPanel.depth + 1;
                    this.指引箭头.parent = this.修炼按钮面板.transform;
                    // The only case on the positive x side, with rotation QuayRoatZ270.
                    this.指引箭头动画.from = new Vector3(60f, 0f, 0f);
                    this.指引箭头动画.to = new Vector3(100f, 0f, 0f);
                    this.指引箭头.localPosition = new Vector3(60f, 0f, 0f);
                    this.指引箭头.localScale = Vector3.one;
                    this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ270;
                    break;
                }
            }

            UITexture maskTexture = this.任务指引锁屏.GetComponentInChildren<UITexture>();
            maskTexture.alpha = 0.78f;
            this.指引箭头.gameObject.SetActive(true);
        }

        /// <summary>
        /// The first-recharge button stays visible until SharedVipInfo reports at least one
        /// recharge.
        /// </summary>
        public void OnUpdateFirstRechargeState()
        {
            if (AutoSingleT<SharedVipInfo>.Inst.RechargedNum > 0)
            {
                this.首冲按钮.SetActive(false);
            }
            else
            {
                this.首冲按钮.SetActive(true);
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the 8-second delay stretches or shrinks with
        /// Time.timeScale. The null check covers an arrow that is gone by then.
        /// </summary>
        private IEnumerator DoWaitArrow()
        {
            yield return new WaitForSeconds(8f);
            if (null != this.指引箭头)
            {
                this.指引箭头.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Casting now to float before dividing avoids integer division. For example, 250 out of
        /// 1000 gives 0.25.
        /// </summary>
        public void OnUpdateExp(long now, long max)
        {
            this.经验条.value = (float) now/max;
        }

        private void OnChatOutput(ChatMessage msg, bool limited)
        {
            // A filter channel of 0 accepts every channel, and otherwise only the selected channel
            // passes. Each accepted message replaces the displayed text, so only the latest one
            // shows.
            if (msg.Channel == SharedChatMessages.选中筛选频道 || SharedChatMessages.选中筛选频道 == 0)
            {
                // A fresh list is built so the parser gets a non-null item list even when the
                // message carries no items.
                List<ItemBaseData> list = new List<ItemBaseData>();
                if (msg.items != null)
                {
                    list.AddRange(msg.items);
                }

                string value = ChatRichTextView.ParseChatMsg(msg, list, false, false);
                this.聊天显示.SetText(value);
            }
        }

        /// <summary>
        /// When the HUD is disabled, the local player is stopped at its current position, but only
        /// if a Controller exists.
        /// </summary>
        private void OnDisable()
        {
            LocalPlayer localPlayer = LocalPlayer.Inst;
            if (null != localPlayer.Controller)
            {
                localPlayer.OnStopMove(localPlayer.CtrlTrans.position, true);
            }
        }

        /// <summary>
        /// Static, so the gift can be recorded before the view exists. Subtracting LOADSCENE_TIME
        /// from the start shortens the countdown by that amount. For example, delay 300,
        /// LOADSCENE_TIME 2, and a coroutine starting 1 second later gives 300 - (1 + 2) = 297
        /// seconds.
        /// </summary>
        public static void OnUpdateOnlineGift(int giftID, float delay)
        {
            LastOnlineGiftID = giftID;
            LastOnlineGiftTimer = delay;
            OnlineGiftTimerStartTime = Time.realtimeSinceStartup - LogicModel.LOADSCENE_TIME;
            if (null != Inst)
            {
                Inst.OnUpdateOnLineGift();
            }
        }

        private void OnUpdateOnLineGift()
        {
            // An ID of -1 hides the label's parent, which removes the whole gift widget.
            if (LastOnlineGiftID == -1)
            {
                this.在线礼包倒计时.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                this.可领取在线奖励.SetActive(false);
                this.不可领在线奖励.SetActive(true);
                // The coroutine skips its countdown while the flag is true, so the old run must be
                // stopped and the flag cleared before restarting it.
                if (this.mOnlineGiftTimering)
                {
                    StopCoroutine("DoTimerOnlineGift");
                    this.mOnlineGiftTimering = false;
                }

                StartCoroutine("DoTimerOnlineGift");
            }
        }

        private IEnumerator DoTimerOnlineGift()
        {
            // The countdown runs only when no other run has set the flag. A call made while the
            // flag is already true falls through to the end, which hides the label and clears the
            // flag.
            if (!this.mOnlineGiftTimering)
            {
                this.mOnlineGiftTimering = true;
                // Remaining time is the recorded delay minus the real time elapsed since
                // OnlineGiftTimerStartTime. It is truncated to whole seconds in totalTimer.
                float timer = LastOnlineGiftTimer - (Time.realtimeSinceStartup - OnlineGiftTimerStartTime);
                int totalTimer = (int)timer;
                if (totalTimer > 0)
                {
                    timer = totalTimer;
                    // Splits seconds into H:M:S. For example, 3725 gives hor 1 with 125 left, then
                    // min 2 and sec 5, shown as "01:02:05".
                    int hor = (int) (timer/3600f);
                    timer = timer - hor*3600f;
                    int min = (int) (timer/60f);
                    timer = timer - min*60f;
                    int sec = (int) timer;
                    this.在线礼包倒计时.text =
                        String.Format("{0:D2}:{1:D2}:{2:D2}", hor, min, sec);
                    // timer is whole-valued here, so the fractional part is 0 and oneSec starts at
                    // 1. The first tick therefore comes one second after the start.
                    float oneSec = 1f + (timer - (int)timer);
                    // Each frame subtracts deltaTime from oneSec. When it drops to 0 or below, one
                    // second is taken off and 1 is added back, which carries any overshoot. For
                    // example, -0.02 becomes 0.98. Only one second can drop per frame.
                    while (totalTimer > 0 && this.mOnlineGiftTimering)
                    {
                        if (oneSec <= 0f)
                        {
                            totalTimer--;
                            timer = totalTimer;
                            hor = (int)(timer / 3600f);
                            timer = timer - hor * 3600f;
                            min = (int)(timer / 60f);
                            timer = timer - min * 60f;
                            sec = (int)timer;
                            this.在线礼包倒计时.text =
                                String.Format("{0:D2}:{1:D2}:{2:D2}", hor, min, sec);
                            oneSec = 1f + oneSec;
                        }

                        // yield return 0 waits one frame.
                        yield return 0;
                        oneSec = oneSec - Time.deltaTime;
                    }

                    // When the count reaches zero, the not-claimable state is swapped for the
                    // claimable one. A timer that had already run out does the same in the else
                    // branch.
                    this.不可领在线奖励.SetActive(false);
                    this.可领取在线奖励.SetActive(true);
                }
                else
                {
                    this.不可领在线奖励.SetActive(false);
                    this.可领取在线奖励.SetActive(true);
                }
            }
            this.在线礼包倒计时.gameObject.SetActive(false);
            this.mOnlineGiftTimering = false;
        }

        public void OnFoundWay()
        {
            // Opens the path-tracking popup anchored at 寻路按钮.
            PopupDialogView.Popup(弹框类型.寻路追踪, 寻路追踪类型.寻路, this.寻路按钮);
        }

        private void OpenArenaView()
        {
            // Arena entry is gated by ARENA_JOIN_LEVEL. Below it, an error popup states the
            // required level. Otherwise the arena view loads and any guide highlight is cleared.
            int lvl = ConstLuaTable.Inst.IntValue(ConstName.ARENA_JOIN_LEVEL);
            if (LocalPlayer.Inst.Lvl < lvl)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.你的等级不够.ToString()+"，"+SharedShowStrings.需要达到.ToString() + lvl.ToString() + SharedShowStrings.级后才能参与竞技场.ToString()+"。");
            }
            else
            {
                SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
                ResetMaskTopBtnPanel();
            }
        }

        private void OnOpenFriendView()
        {
            SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
        }

        private void OnOpenMailView()
        {
            SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
        }

        private void OnOpenRankView()
        {
            SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
        }

        private void OnOpenDay2DayView()
        {
            // If the active guide is for login rewards, the freshly loaded daily view jumps to its
            // login tab.
            Day2DayView dayView = SharedUIViewData.LoadUIViewRes<Day2DayView>(界面类型.日常界面);
            if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.累计登录领取)
            {
                dayView.OnGuideToD2DLoginTab();
            }
            ResetMaskTopBtnPanel();
        }

        private void OnOpenActivityView()
        {
            // The shared flag is set before the lock-screen request for the activity list goes
            // out, so it is already in place when any reply is handled.
            SharedActivityInfo.RecvListOpenView = true;
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                C2S_Msg_LockScreen<C2S_GetActivityList>.Create()
            );
            ResetMaskTopBtnPanel();
        }

        private void OnOpenItemMallView()
        {
            SharedUIViewData.LoadUIViewRes<ItemMallView>(界面类型.商城界面);
        }


        private void OnOpenFirstChargeView()
        {
            SharedUIViewData.LoadUIViewRes<FirstRechargeView>(界面类型.首充界面);
        }

        private void OnOpenCharacterInfo()
        {
            SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
        }

        private void OnOpenItemBagView()
        {
            SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
        }

        private void OnOpenSocialityView()
        {
            SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
        }

        private void OnOpenSystemView()
        {
            SharedUIViewData.LoadUIViewRes<SystemMainUIView>(界面类型.系统界面);
        }

        private void OnOpenTaskView()
        {
            SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
            if (null != Inst)
            {
                // Calls OnUpdateGuide with b = false, which only clears the guide arrow, mask and
                // clones.
                Inst.OnUpdateGuide(false, false);
            }
        }

        private void OnOpenMultiCopySceneView()
        {
            // The view switches to its train tab when the active guide is for completable trial
            // copies.
            MultiCopySceneView multiView = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
            if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.可完成的试练副本)
            {
                multiView.OnGuideToTrainTab();
            }
            ResetMaskTopBtnPanel();
        }

        private void OnOpenSkillView()
        {
            // The view switches to its passive tab when the active guide is for passive skill
            // unlocks.
            SkillUIView skillView = SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
            if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.被动技能解锁)
            {
                skillView.OnGuideToPassiveTab();
            }
            ResetMaskTopBtnPanel();
        }

        private void OnOpenGuideList()
        {
            PopupDialogView.Popup(弹框类型.小助手);
        }

        private void OnOpenOfflineExp()
        {
            // 修炼 is gated by OEXP_OPEN_LEVEL. The guide highlight is cleared whether the gate
            // passes or fails.
            int lvl = ConstLuaTable.Inst.IntValue(ConstName.OEXP_OPEN_LEVEL);
            if (LocalPlayer.Inst.Lvl < lvl)
            {
                PopupDialogView.Popup(弹框类型.错误提示,
                    lvl.ToString()+SharedShowStrings.级后才能参与修炼.ToString());
            }
            else
            {
                PopupDialogView.Popup(弹框类型.修炼);
            }
            ResetMaskTopBtnPanel();
        }

        private void OnGetOnlineAward()
        {
            // While the countdown runs, tapping shows the gift item's details, with the popup
            // chosen by item type. After it ends, tapping claims the gift from the server. An ID
            // missing from ItemLuaTable shows nothing.
            if (this.mOnlineGiftTimering)
            {
                ItemLuaTable.ValDesc v = ItemLuaTable.Inst[LastOnlineGiftID];
                if (v != null)
                {
                    switch (v.ItemType)
                    {
                        case 物品类型.装备:
                            PopupDialogView.Popup(弹框类型.装备物品详情, BagType.max, LastOnlineGiftID, 1, false);
                            break;
                        case 物品类型.咒文:
                        case 物品类型.宝石:
                            PopupDialogView.Popup(弹框类型.镶嵌物品详情, LastOnlineGiftID, 1);
                            break;
                        case 物品类型.礼包:
                            PopupDialogView.Popup(弹框类型.礼包物品详情, LastOnlineGiftID, 1);
                            break;
                        default:
                            PopupDialogView.Popup(弹框类型.物品详情, LastOnlineGiftID, 1);
                            break;
                    }
                }
            }
            else
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_GetOnlineGift>.Create()
                );
            }
        }

        private void OnOpenChangeLineView()
        {
            PopupDialogView.Popup(弹框类型.换线列表, this.OnLineChanged, this.换线按钮);
        }

        /// <summary>
        /// Only 确认 sends a change-line request, using ps[0] unboxed as the line number. Every
        /// button returns true.
        /// </summary>
        private bool OnLineChanged(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                int line = (int) ps[0];
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                    C2S_Msg_LockScreen<C2S_ChangeLine>.Create(line)
                );
            }
            return true;
        }

        private void OnOpenBufferView()
        {
            PopupDialogView.Popup(弹框类型.状态列表);
        }

        public void OnSwitchShowPlayer()
        {
        }

        public void OnOpenRingConfig()
        {
            // Ring setup is gated by RING_MIN_LEVEL. A player already in a ring gets the ring room
            // view bound to themselves, and otherwise gets the ring setup popup.
            int streetLevelLimit = ConstLuaTable.Inst.IntValue(ConstName.RING_MIN_LEVEL);
            if (LocalPlayer.Inst.Lvl < streetLevelLimit)
            {
                PopupDialogView.Popup(弹框类型.错误提示,
                    SharedShowStrings.摆设擂台的开启等级为.ToString() + streetLevelLimit.ToString() +
                    SharedShowStrings.级.ToString() +"。");
            }
            else
            {
                if (LocalPlayer.Inst.BaseInfo.InRing)
                {
                    RingRoomView ringView = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面);
                    ringView.BindPlayer(LocalPlayer.Inst);
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.擂台设置);
                }
            }
        }

        /// <summary>
        /// The badge is the label's parent. It is hidden below 1, shows the exact count for 1 to 9,
        /// and shows "9+" for 10 or more.
        /// </summary>
        public void OnUpdateMailCount()
        {
            if (NoReadableCountMailCount < 1)
            {
                this.邮件数量.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                this.邮件数量.transform.parent.gameObject.SetActive(true);
                if (NoReadableCountMailCount > 9)
                {
                    this.邮件数量.text = "9+";
                }
                else
                {
                    this.邮件数量.text = NoReadableCountMailCount.ToString();
                }
            }
        }

        /// <summary>
        /// Static, so it can be called without an instance. Buttons sit on one row starting at the
        /// template's local position, with each button shifted right by the previous button's 背景
        /// width plus 10. For example, with template x = 0 and widths 60 and 80, buttons go at 0
        /// and 70, and a new third one lands at 160.
        /// </summary>
        public static void OnUpdateMessageBtn(消息栈类型 t, int count, List<MessageStackButton> list, GameObject template)
        {
            if (count > 0)
            {
                Vector3 localPosition = template.transform.localPosition;
                MessageStackButton tmpButton = null;
                // Finds the button for type t. x accumulates only over the buttons before it, so a
                // new clone goes right after the last one.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].类型 == t)
                    {
                        tmpButton = list[i];
                        break;
                    }
                    localPosition.x += list[i].背景.width + 10;
                }

                if (null == tmpButton)
                {
                    // The clone copies the template's parent and local transform, is activated,
                    // and is added at the end of the list.
                    GameObject cloneTemplate = Instantiate(template) as GameObject;
                    cloneTemplate.SetActive(true);
                    cloneTemplate.transform.parent = template.transform.parent;
                    cloneTemplate.transform.localPosition = localPosition;
                    cloneTemplate.transform.localScale = template.transform.localScale;
                    cloneTemplate.transform.localRotation = template.transform.localRotation;
                    tmpButton = cloneTemplate.GetComponent<MessageStackButton>();
                    list.Add(tmpButton);
                }

                tmpButton.OnUpdateInfo(t, count);
            }
            else
            {
                // A count of zero or less removes the button for t and shifts every later button
                // left.
                Vector3 localPosition = template.transform.localPosition;
                int tmpID = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].类型 == t)
                    {
                        Destroy(list[i].gameObject);
                        // After RemoveAt(i), the button that was at i+1 now sits at tmpID, and
                        // localPosition.x still holds the removed button's position, so the second
                        // loop starts there.
                        list.RemoveAt(i);
                        break;
                    }
                    localPosition.x += list[i].背景.width + 10;
                    tmpID++;
                }

                // If t had no button, tmpID equals list.Count and nothing moves.
                for (int i = tmpID; i < list.Count; i++)
                {
                    list[i].transform.localPosition = localPosition;
                    localPosition.x += list[i].背景.width + 10;
                }
            }
        }

        public bool OnPopupPlayerFuncs(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                // ps[0] is a player ID. A player found inside a ring opens that ring's room view,
                // and any other case opens the player-function popup with ps[0] and ps[1].
                string creatureID = ps[0] as string;
                Player creator = AutoSingleT<PlayerManager>.Inst.FindPlayer(creatureID);
                if (creator != null && creator.BaseInfo != null && creator.BaseInfo.InRing)
                {
                    RingRoomView ringView = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面);
                    ringView.BindPlayer(creator);
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.玩家功能列表, this.gameObject, ps[0] as string, ps[1] as string);
                }
            }
            return true;
        }

        public bool OnPopupWithInviteToRoom(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                // The confirm dialog's title and question are built from ps[2].
                // OnInviteToRoomResult reads its own ps[0] as a boxed 消息栈类型 value and ps[1] as the
                // entry name to remove.
                PopupDialogView.Popup(弹框类型.确认提示, this.gameObject, this.OnInviteToRoomResult, SharedShowStrings.进入房间.ToString(),
                    (ps[2] as string) + ":" + SharedShowStrings.进入房间.ToString() + "?", ps[0], ps[2]);
            }
            return true;
        }

        private bool OnInviteToRoomResult(弹框按钮 t, params object[] ps)
        {
            // The accept or decline reply is sent for any button, true only for 确认. The entry is
            // then removed from the message stack.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ResponseJoinRoom>.Create(t == 弹框按钮.确认));
            AutoSingleT<SharedMessageBtns>.Inst.RemoveByName((消息栈类型) ((int) ps[0]), ps[1] as string);
            return true;
        }

        public bool OnPopupWithInvitePVP(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                // On confirm, the PVP prompt opens, and the entry named by ps[3] is removed right
                // away, without waiting for the prompt's answer.
                PopupDialogView.Popup(弹框类型.确认提示, this.gameObject, (消息栈类型) ((int) ps[0]), ps[1] as string,
                    ps[2] as string, ps[3] as string);
                AutoSingleT<SharedMessageBtns>.Inst.RemoveByName((消息栈类型) ((int) ps[0]), ps[3] as string);
            }
            return true;
        }

        public bool OnPopupWithInviteFriend(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                PopupDialogView.Popup(弹框类型.确认提示, this.gameObject, this.OnInviteFriendResult, SharedShowStrings.好友申请.ToString(),
                    (ps[2] as string) + SharedShowStrings.想添加你为好友.ToString() + "," + SharedShowStrings.是否同意.ToString()+"?", ps[0], ps[1], ps[2]);
            }
            return true;
        }

        private bool OnInviteFriendResult(弹框按钮 t, params object[] ps)
        {
            // Sends the friend reply with ps[1] passed through, then removes the entry named by
            // ps[2].
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                C2S_Msg_NoLock<C2S_InviteFriendResult>.Create(t == 弹框按钮.确认, ps[1])
            );
            AutoSingleT<SharedMessageBtns>.Inst.RemoveByName((消息栈类型) ((int) ps[0]), ps[2] as string);
            return true;
        }

        public bool OnPopupWithRechargeMail(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                // The entry is removed only on 确认. Other buttons leave it in the stack.
                AutoSingleT<SharedMessageBtns>.Inst.RemoveByName((消息栈类型) ((int) ps[0]), ps[2] as string);
            }
            return true;
        }

        public void OnUpdatePing(float time)
        {
            // Seconds are converted to whole milliseconds. A negative value shows "9999ms" in red.
            // Below 100 shows green, 100 to 199 yellow, and 200 or more red. For example, 0.15
            // seconds gives 150 and yellow.
            int num = (int)(time*1000f);
            if (num < 0)
            {
                this.Ping值.text = "9999ms";
            }
            else
            {
                this.Ping值.text = num.ToString()+"ms";
            }
            if (num >= 0 && num < 100)
            {
                this.Ping值.color = Color.green;
            }
            else if (num >= 100 && num < 200)
            {
                this.Ping值.color = Color.yellow;
            }
            else
            {
                this.Ping值.color = Color.red;
            }
        }

        public void OnUpdateBuff()
        {
            Dictionary<int, PlayerBufferData> dictionary = LocalPlayer.Inst.BufferList;
            // The button shows only while the local player has at least one buff. Titles are
            // refreshed from the same dictionary either way.
            if (dictionary.Count > 0)
            {
                this.状态按钮.SetActive(true);
            }
            else
            {
                this.状态按钮.SetActive(false);
            }
            LocalPlayer.Inst.UpdateTitles(dictionary);
        }

        public void OnUpdateNewItemIcon()
        {
            int num = 0;
            // Counts the bag filter categories, from 装备 up to max, that hold new items. The bag
            // badge lights if any do.
            for (背包筛选类型 i = 背包筛选类型.装备; i < 背包筛选类型.max; i++)
            {
                if (SharedItemBag.CheckNewItem(i))
                {
                    num++;
                }
            }
            if (num > 0)
            {
                this.背包按钮红点.SetActive(true);
            }
            else
            {
                this.背包按钮红点.SetActive(false);
            }
            this.角色按钮红点.SetActive(SharedItemBag.GottaNewEquip);
        }

        public void OnUpdateCanSkillIcon(bool recheck)
        {
            // recheck recomputes the skill flags before they are read. The result is then
            // forwarded to SkillUIView when it is open.
            if (recheck)
            {
                AutoSingleT<SharedPlayerSkillList>.Inst.CheckCanIntensifySkill();
            }
            if (SharedPlayerSkillList.CanIntensifyActiveSkill || SharedPlayerSkillList.CanIntensifyPassiveSkill)
            {
                this.技能按钮红点.SetActive(true);
            }
            else
            {
                this.技能按钮红点.SetActive(false);
            }

            if (null != SkillUIView.Inst)
            {
                SkillUIView.Inst.OnUpdateCanSkillIcon();
            }
        }

        public void OnUpdateCanEnterCS()
        {
            // The copy badge lights when new elite or new train copies have been added.
            if (SharedCopyScenesInfo.AddNewElites || SharedCopyScenesInfo.AddNewTrains)
            {
                this.副本按钮红点.SetActive(true);
            }
            else
            {
                this.副本按钮红点.SetActive(false);
            }
        }

        public void OnUpdateCanRewardTask()
        {
            bool b = AutoSingleT<SharedTaskInfo>.Inst.HasCanRewardTask;
            this.任务按钮红点.SetActive(b);
            // The task clone's badge exists only while a task guide clone is up, so it is updated
            // only then.
            if (null != this.任务按钮红点2)
            {
                this.任务按钮红点2.SetActive(b);
            }
        }

        public void OnUpdateCanRewardD2D(bool can)
        {
            this.日常按钮红点.SetActive(can);
        }

        public void OnUpdateCanEnterActivity(bool canEnter, bool canReward)
        {
            // The activity badge lights if an activity can be entered or a reward can be claimed.
            this.活动按钮红点.SetActive(canEnter || canReward);
        }

        public void OnUpdateArenaEffect()
        {
            if (null != this.竞技场按钮特效)
            {
                bool b = AutoSingleT<SharedArenaInfo>.Inst.Opened;
                this.竞技场按钮特效.SetActive(b);
            }
        }

        private void UpdateRadarMap()
        {
            // With a texture already held, only its parameters are refreshed. Otherwise a radar
            // render target sized to 小地图 is requested and both callbacks are attached.
            if (this.小地图RT != null)
            {
                RenderTargetManager.TextureChangeParams(this.小地图RT);
            }
            else
            {
                this.小地图RT = RenderTargetManager.BeginTexture(RTClientType.radar_map, (object) 小地图.width, (object) 小地图.height);
                this.小地图RT.OnReadyed += OnRenderTexReadyed;
                this.小地图RT.OnDestroyed += OnRenderTexDestroyed;
            }
        }

        private void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            // Once the render target is ready, it is shown on 小地图 at full alpha.
            this.小地图.mainTexture = rt;
            this.小地图.alpha = 1f;
            this.小地图.gameObject.SetActive(true);
        }

        private void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            // Clearing the field makes the next UpdateRadarMap request a new texture. The map is
            // hidden if it still exists.
            this.小地图RT = null;
            if (null != this.小地图)
            {
                this.小地图.alpha = 0f;
                this.小地图.gameObject.SetActive(false);
            }
        }

        protected override void DestroyImpl()
        {
            // Removes the two handlers added in InitView, so the shared singletons stop calling
            // back into this destroyed view.
            AutoSingleT<SharedChatMessages>.Inst.OnChatOutput -= OnChatOutput;
            AutoSingleT<SharedOfflineExpInfo>.Inst.OnTimeChanged -= OnUpdateOfflineExp;
        }
    }
}
