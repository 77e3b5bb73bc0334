/*
 * Drives a two-tab panel: one tab lists login-day gifts from D2DLoginGiftLuaTable, the other lists
 * vitality tasks from VitalityLuaTable plus threshold gifts from VitalityGiftLuaTable, all checked
 * against the shared SharedDay2DayInfo state. InitView wires both ScrollTableView callbacks, sets
 * the tab badges from the two static CanReward checks, and hides the login tab when no login gift
 * remains. Selecting a tab sets mPage, and OnUpdateD2DLogin or OnUpdateVitality then rebuilds that
 * page, but only when mPage matches. One guide arrow is moved by reparenting its parent object
 * onto the login tab, a claimable login item or a reached vitality gift, depending on the guide
 * state in SharedGuideList.
 */
namespace Assets.Script.UIView.Activity
{
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using Scrolling;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Day2DayView : UISingleViewFadePanel<Day2DayView>
    {
        public ScrollTableView 累计登录列表;
        public ScrollTableView 活跃度列表;
        public UIToggle 累计登陆页签;
        public UIToggle 活跃度页签;
        public GameObject 累计登陆角标;
        public GameObject 活跃度角标;
        public GameObject 累计登陆页;
        public GameObject 活跃度页;
        public UILabel 当前活跃度;
        public UILabel 还差活跃度;
        public GameObject 已领取全部活跃度礼包;
        public UISlider 活跃度进度;
        public GameObject 活跃度礼包模板;
        public Transform 指引箭头;
        public TweenPosition 指引箭头动画;
        /// <summary>
        /// Starts at max, which matches neither page, so both OnUpdate methods do nothing until
        /// OnChangePage has selected a tab.
        /// </summary>
        private 日常功能类型 mPage = 日常功能类型.max;
        /// <summary>
        /// Gift objects cloned from 活跃度礼包模板 by the last vitality refresh; they are destroyed and
        /// recreated on every refresh.
        /// </summary>
        private List<D2DVitalityGiftItem> mVitGiftList = new List<D2DVitalityGiftItem>();
        /// <summary>
        /// Full width of the progress slider's foreground, captured once in InitView and passed to
        /// every vitality gift item.
        /// </summary>
        private float mVitValueMaxWidth;

        /// <summary>
        /// True when some unclaimed day has already been reached. Example: AlreadyLoginDays 3 and
        /// D2DNotRewardDays {2, 5} gives true because 2 &lt;= 3. Copying into a local list turns a
        /// null day list into an empty one, which returns false.
        /// </summary>
        public static bool CanRewardLoginGifts()
        {
            int alreadyLoginDays = AutoSingleT<SharedDay2DayInfo>.Inst.AlreadyLoginDays;
            List<int> notRewardDays = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
            {
                notRewardDays.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
            }
            return notRewardDays.Exists(day => day <= alreadyLoginDays);
        }

        /// <summary>
        /// True when the current vitality value has reached a gift threshold that is not yet in
        /// Rewardeds, which holds threshold values rather than ids. Example: value 45, thresholds
        /// 30 and 60, Rewardeds {30} gives false; with Rewardeds empty it gives true.
        /// </summary>
        public static bool CanRewardVitGifts()
        {
            if (AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys == null)
            {
                return false;
            }
            Dictionary<VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc> datas = VitalityGiftLuaTable.Inst.Datas;
            List<int> rewardeds = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Rewardeds != null)
            {
                rewardeds.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Rewardeds);
            }
            int value = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Value;
            bool canReward = false;
            foreach (VitalityGiftLuaTable.KeyDesc desc in datas.Keys)
            {
                if ((value >= desc.Value) && !rewardeds.Contains(desc.Value))
                {
                    canReward = true;
                    break;
                }
            }
            return canReward;
        }

        /// <summary>
        /// Started by name from OnGuideToD2DLoginTab, so renaming this method breaks that call.
        /// </summary>
        private IEnumerator DoGuideWaitInited()
        {
            // Polls once per frame until the base panel reports it is initialised and ready to
            // show and is no longer fading in, so the arrow is not placed while the view is still
            // being set up.
            while (!this.mInited || (!this.mReadyShowing || this.mFadeIn))
            {
                yield return 0;
            }
            // The arrow's parent is the object that moves and is toggled; placing it under the
            // login tab makes the arrow follow that tab. The tween then slides the arrow along x
            // from -80 to -120.
            this.指引箭头.transform.parent.parent = this.累计登陆页签.transform;
            this.指引箭头.transform.parent.localPosition = Vector3.zero;
            this.指引箭头动画.from = new Vector3(-80f, 0f, 0f);
            this.指引箭头动画.to = new Vector3(-120f, 0f, 0f);
            this.指引箭头.localPosition = new Vector3(-80f, 0f, 0f);
            this.指引箭头.localScale = Vector3.one;
            this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
            this.指引箭头.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns false only when the base initialisation fails; both later branches return true
        /// and differ only in whether the login tab is shown.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // Forces both panels fully visible and hides the arrow container, so no guide shows
            // until a page or guide call places it.
            this.累计登录列表.TablePanel.alpha = 1f;
            this.指引箭头.GetComponentInParent<UIPanel>().alpha = 1f;
            this.指引箭头.transform.parent.gameObject.SetActive(false);
            this.累计登录列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnLoginItemOpt);
            this.活跃度列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnActivenessItemOpt);
            // Read before any page is built, so the value is the slider's authored width rather
            // than a width changed later.
            this.mVitValueMaxWidth = this.活跃度进度.foregroundWidget.width;
            this.OnUpdateCanRewardVitIcons(CanRewardVitGifts());
            this.OnUpdateCanRewardLoginIcons(CanRewardLoginGifts());
            List<int> notRewardDays = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
            {
                notRewardDays.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
            }
            int alreadyLoginDays = AutoSingleT<SharedDay2DayInfo>.Inst.AlreadyLoginDays;
            bool hasGiftsLeft = false;
            Dictionary<D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc> datas = D2DLoginGiftLuaTable.Inst.Datas;
            // Same test as OnUpdateD2DLogin: a login gift remains if its day is still unclaimed or
            // has not been reached yet. The loop stops at the first such day.
            foreach (D2DLoginGiftLuaTable.KeyDesc desc in datas.Keys)
            {
                if (notRewardDays.Contains(desc.Day))
                {
                    hasGiftsLeft = true;
                    break;
                }
                if (desc.Day > alreadyLoginDays)
                {
                    hasGiftsLeft = true;
                    break;
                }
            }
            if (!hasGiftsLeft)
            {
                this.累计登陆页签.gameObject.SetActive(false);
                return true;
            }
            this.累计登陆页签.gameObject.SetActive(true);
            return true;
        }

        /// <summary>
        /// Expects ps as [taskId, VitalityTask], the shape added in OnUpdateVitality; other lengths
        /// and other operations are ignored.
        /// </summary>
        private void OnActivenessItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if (ps.Length == 2)
                    {
                        int taskId = (int) ps[0];
                        VitalityTask task = ps[1] as VitalityTask;
                        item.GetComponent<D2DVitalityItem>().SetParams(taskId, task);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shared toggle handler. It acts only on the toggle that is switching on, and ignores the
        /// notification from the one switching off.
        /// </summary>
        public void OnChangePage()
        {
            if (UIToggle.current.value)
            {
                if (UIToggle.current == this.累计登陆页签)
                {
                    this.mPage = 日常功能类型.累计登陆;
                    this.OnUpdateD2DLogin();
                }
                else if (UIToggle.current == this.活跃度页签)
                {
                    this.mPage = 日常功能类型.活跃度;
                    this.OnUpdateVitality();
                }
            }
        }

        /// <summary>
        /// Restores full alpha on both list panels once a fade-in finishes.
        /// </summary>
        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn)
            {
                this.累计登录列表.TablePanel.alpha = 1f;
                this.活跃度列表.TablePanel.alpha = 1f;
            }
        }

        /// <summary>
        /// Starts DoGuideWaitInited by its string name; the arrow appears only after that
        /// coroutine's wait ends.
        /// </summary>
        public void OnGuideToD2DLoginTab()
        {
            base.StartCoroutine("DoGuideWaitInited");
        }

        /// <summary>
        /// Expects ps as [day, alreadyLoginDays, awards, claimable flag, guide flag], matching both
        /// AddItem calls in OnUpdateD2DLogin; other lengths are ignored.
        /// </summary>
        private void OnLoginItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if (ps.Length == 5)
                    {
                        D2DLoginItem loginItem = item.GetComponent<D2DLoginItem>();
                        loginItem.SetParams((int) ps[0], (int) ps[1], ps[2] as TwoData<int, byte>[], (bool) ps[3], this.累计登录列表.滚动视图);
                        // With the guide flag set, the arrow is placed on this item's 领取按钮, slides
                        // from -60 to -100 on x, and OnLoginReward is subscribed so the claim
                        // hides the arrow again.
                        if ((bool) ps[4])
                        {
                            this.指引箭头.transform.parent.parent = loginItem.领取按钮.transform;
                            this.指引箭头.transform.parent.localPosition = Vector3.zero;
                            this.指引箭头动画.from = new Vector3(-60f, 0f, 0f);
                            this.指引箭头动画.to = new Vector3(-100f, 0f, 0f);
                            this.指引箭头.localPosition = new Vector3(-60f, 0f, 0f);
                            this.指引箭头.localScale = Vector3.one;
                            this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                            this.指引箭头.transform.parent.gameObject.SetActive(true);
                            loginItem.OnItemReward += new D2DLoginItem.EventHandler(this.OnLoginReward);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when the guided login item reports a claim. It stores GuideType.累计登录领取 in the
        /// shared guide state and hides the arrow.
        /// </summary>
        private void OnLoginReward()
        {
            AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.累计登录领取;
            this.指引箭头.transform.parent.gameObject.SetActive(false);
        }

        public void OnStopGuide()
        {
            this.指引箭头.transform.parent.gameObject.SetActive(false);
        }

        public void OnUpdateCanRewardLoginIcons(bool can)
        {
            this.累计登陆角标.SetActive(can);
        }

        public void OnUpdateCanRewardVitIcons(bool can)
        {
            this.活跃度角标.SetActive(can);
        }

        /// <summary>
        /// Rebuilds the login list only when the login page is current. The arrow is hidden first
        /// and is shown again only if an item receives the guide flag.
        /// </summary>
        public void OnUpdateD2DLogin()
        {
            if (this.mPage == 日常功能类型.累计登陆)
            {
                this.指引箭头.transform.parent.gameObject.SetActive(false);
                this.活跃度页.SetActive(false);
                this.累计登陆页.SetActive(true);
                this.累计登录列表.ClearItem();
                职业类型 job = (职业类型) LocalPlayer.Inst.Job;
                int alreadyLoginDays = AutoSingleT<SharedDay2DayInfo>.Inst.AlreadyLoginDays;
                List<int> notRewardDays = new List<int>();
                if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
                {
                    notRewardDays.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
                }
                GuideType processType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                bool guideShown = false;
                bool hasGiftsLeft = false;
                Dictionary<D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc> datas = D2DLoginGiftLuaTable.Inst.Datas;
                foreach (D2DLoginGiftLuaTable.KeyDesc desc in datas.Keys)
                {
                    // Each gift row is indexed by the player's job to get that job's award list.
                    TwoData<int, byte>[] awards = datas[desc][job];
                    // Example with AlreadyLoginDays 3, unclaimed {2} and table days 1, 2, 3, 5:
                    // day 2 is added as claimable, day 5 as not yet reached, and days 1 and 3 are
                    // skipped as already claimed.
                    if (notRewardDays.Contains(desc.Day))
                    {
                        bool showGuide = false;
                        // Only the first unclaimed day, in the order the table enumerates, gets
                        // the guide flag, and only while the guide is at 累计登录领取.
                        if (!guideShown && (processType == GuideType.累计登录领取))
                        {
                            guideShown = true;
                            showGuide = true;
                        }
                        this.累计登录列表.AddItem(new object[] { desc.Day, alreadyLoginDays, awards, true, showGuide });
                        hasGiftsLeft = true;
                        continue;
                    }
                    if (desc.Day > alreadyLoginDays)
                    {
                        this.累计登录列表.AddItem(new object[] { desc.Day, alreadyLoginDays, awards, false, false });
                        hasGiftsLeft = true;
                    }
                }
                if (hasGiftsLeft)
                {
                    this.累计登陆页签.gameObject.SetActive(true);
                    return;
                }
                // With nothing left to show, the login tab is hidden and the other tab is switched
                // on in its place.
                this.累计登陆页签.gameObject.SetActive(false);
                this.活跃度页签.value = true;
            }
        }

        /// <summary>
        /// Rebuilds the vitality page only when it is current: the task list, the progress figures
        /// and the gift markers. Unlike CanRewardVitGifts, it reads Vitalitys without a null check.
        /// </summary>
        public void OnUpdateVitality()
        {
            if (this.mPage == 日常功能类型.活跃度)
            {
                this.累计登陆页.SetActive(false);
                this.活跃度页.SetActive(true);
                this.活跃度列表.ClearItem();
                Dictionary<VitalityLuaTable.KeyDesc, VitalityLuaTable.ValDesc> datas = VitalityLuaTable.Inst.Datas;
                Dictionary<int, VitalityTask> taskList = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.TaskList;
                Dictionary<int, VitalityTask> tasks = new Dictionary<int, VitalityTask>();
                foreach (VitalityLuaTable.KeyDesc desc in datas.Keys)
                {
                    VitalityTask task;
                    // A table task that the server state does not list yet gets a new VitalityTask
                    // built from its table row, so every table entry appears in the list.
                    if (taskList.ContainsKey(desc.ID))
                    {
                        task = taskList[desc.ID];
                    }
                    else
                    {
                        task = new VitalityTask(datas[desc], true);
                    }
                    tasks.Add(desc.ID, task);
                }
                List<KeyValuePair<int, VitalityTask>> sortedTasks = new List<KeyValuePair<int, VitalityTask>>(tasks);
                // Incomplete tasks come before completed ones, then ascending id. Example: 3
                // (done), 5 and 1 (both not done) sort as 1, 5, 3.
                sortedTasks.Sort(delegate (KeyValuePair<int, VitalityTask> v1, KeyValuePair<int, VitalityTask> v2) {
                    if (!v1.Value.Compleated && v2.Value.Compleated)
                    {
                        return -1;
                    }
                    if (!v2.Value.Compleated && v1.Value.Compleated)
                    {
                        return 1;
                    }
                    if (v1.Key < v2.Key)
                    {
                        return -1;
                    }
                    if (v2.Key < v1.Key)
                    {
                        return 1;
                    }
                    return 0;
                });
                // Refills tasks in the sorted order; the loop below then adds one list item per
                // entry as [taskId, task].
                tasks.Clear();
                for (int i = 0; i < sortedTasks.Count; i++)
                {
                    tasks.Add(sortedTasks[i].Key, sortedTasks[i].Value);
                }
                foreach (int taskId in tasks.Keys)
                {
                    this.活跃度列表.AddItem(new object[] { taskId, tasks[taskId] });
                }
                Dictionary<VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc> giftDatas = VitalityGiftLuaTable.Inst.Datas;
                int value = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Value;
                int lastGiftValue = 0;
                Dictionary<int, int> giftIds = new Dictionary<int, int>();
                职业类型 job = (职业类型) LocalPlayer.Inst.Job;
                int nextGiftValue = -1;
                // lastGiftValue ends as the threshold of the last gift enumerated and serves as
                // the slider's full value. nextGiftValue is the first threshold above the current
                // value. Example: thresholds 30, 60, 100 and value 45 give nextGiftValue 60, a
                // shortfall of 15 and progress 0.45. Two gifts with the same threshold would make
                // giftIds.Add throw.
                foreach (VitalityGiftLuaTable.KeyDesc desc in giftDatas.Keys)
                {
                    lastGiftValue = desc.Value;
                    if ((nextGiftValue < 0) && (lastGiftValue > value))
                    {
                        nextGiftValue = lastGiftValue;
                    }
                    giftIds.Add(lastGiftValue, giftDatas[desc][job]);
                }
                // No threshold lies above the current value, so the shortfall label's parent is
                // hidden and 已领取全部活跃度礼包 is shown.
                if (nextGiftValue < 0)
                {
                    this.还差活跃度.transform.parent.gameObject.SetActive(false);
                    this.已领取全部活跃度礼包.SetActive(true);
                }
                else
                {
                    this.已领取全部活跃度礼包.SetActive(false);
                    this.还差活跃度.transform.parent.gameObject.SetActive(true);
                    this.还差活跃度.text = (nextGiftValue - value).ToString();
                }
                this.当前活跃度.text = value.ToString();
                this.活跃度进度.value = ((float) value) / lastGiftValue;
                for (int j = 0; j < this.mVitGiftList.Count; j++)
                {
                    UnityEngine.Object.Destroy(this.mVitGiftList[j].gameObject);
                }
                this.mVitGiftList.Clear();
                bool guideShown = false;
                GuideType processType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                foreach (int giftValue in giftIds.Keys)
                {
                    // Each clone takes the template's parent and local position; SetParams
                    // receives the gift id, its threshold, the final threshold and the slider
                    // width.
                    GameObject giftObj = UnityEngine.Object.Instantiate(this.活跃度礼包模板) as GameObject;
                    giftObj.SetActive(true);
                    giftObj.transform.parent = this.活跃度礼包模板.transform.parent;
                    giftObj.transform.localPosition = this.活跃度礼包模板.transform.localPosition;
                    giftObj.transform.localScale = Vector3.one;
                    D2DVitalityGiftItem item = giftObj.GetComponent<D2DVitalityGiftItem>();
                    item.SetParams(giftIds[giftValue], giftValue, lastGiftValue, this.mVitValueMaxWidth);
                    this.mVitGiftList.Add(item);
                    // Under the 活跃度完成 guide, the arrow goes on the first gift whose threshold has
                    // been reached, without checking whether that gift was already claimed. It is
                    // unrotated and slides on y from 60 to 100.
                    if (((processType == GuideType.活跃度完成) && !guideShown) && (value >= giftValue))
                    {
                        this.指引箭头.transform.parent.parent = giftObj.transform;
                        this.指引箭头.transform.parent.localPosition = Vector3.zero;
                        this.指引箭头动画.from = new Vector3(-8f, 60f, 0f);
                        this.指引箭头动画.to = new Vector3(-8f, 100f, 0f);
                        this.指引箭头.localPosition = new Vector3(-8f, 60f, 0f);
                        this.指引箭头.localScale = Vector3.one;
                        this.指引箭头.localRotation = SharedGlobalParams.IdentityQuat;
                        this.指引箭头.transform.parent.gameObject.SetActive(true);
                        guideShown = true;
                    }
                }
            }
        }
    }
}
