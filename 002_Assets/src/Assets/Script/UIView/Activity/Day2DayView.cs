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
        private 日常功能类型 mPage = 日常功能类型.max;
        private List<D2DVitalityGiftItem> mVitGiftList = new List<D2DVitalityGiftItem>();
        private float mVitValueMaxWidth;

        public static bool CanRewardLoginGifts()
        {
            int alreadyLoginDays = AutoSingleT<SharedDay2DayInfo>.Inst.AlreadyLoginDays;
            List<int> list = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
            {
                list.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
            }
            return list.Exists(day => day <= alreadyLoginDays);
        }

        public static bool CanRewardVitGifts()
        {
            if (AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys == null)
            {
                return false;
            }
            Dictionary<VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc> datas = VitalityGiftLuaTable.Inst.Datas;
            List<int> list = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Rewardeds != null)
            {
                list.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Rewardeds);
            }
            int value = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Value;
            bool flag = false;
            foreach (VitalityGiftLuaTable.KeyDesc desc in datas.Keys)
            {
                if ((value >= desc.Value) && !list.Contains(desc.Value))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        private IEnumerator DoGuideWaitInited()
        {
            while (!this.mInited || (!this.mReadyShowing || this.mFadeIn))
            {
                yield return 0;
            }
            this.指引箭头.transform.parent.parent = this.累计登陆页签.transform;
            this.指引箭头.transform.parent.localPosition = Vector3.zero;
            this.指引箭头动画.from = new Vector3(-80f, 0f, 0f);
            this.指引箭头动画.to = new Vector3(-120f, 0f, 0f);
            this.指引箭头.localPosition = new Vector3(-80f, 0f, 0f);
            this.指引箭头.localScale = Vector3.one;
            this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
            this.指引箭头.transform.parent.gameObject.SetActive(true);
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            this.累计登录列表.TablePanel.alpha = 1f;
            this.指引箭头.GetComponentInParent<UIPanel>().alpha = 1f;
            this.指引箭头.transform.parent.gameObject.SetActive(false);
            this.累计登录列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnLoginItemOpt);
            this.活跃度列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnActivenessItemOpt);
            this.mVitValueMaxWidth = this.活跃度进度.foregroundWidget.width;
            this.OnUpdateCanRewardVitIcons(CanRewardVitGifts());
            this.OnUpdateCanRewardLoginIcons(CanRewardLoginGifts());
            List<int> list = new List<int>();
            if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
            {
                list.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
            }
            int alreadyLoginDays = AutoSingleT<SharedDay2DayInfo>.Inst.AlreadyLoginDays;
            bool flag = false;
            Dictionary<D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc> datas = D2DLoginGiftLuaTable.Inst.Datas;
            foreach (D2DLoginGiftLuaTable.KeyDesc desc in datas.Keys)
            {
                if (list.Contains(desc.Day))
                {
                    flag = true;
                    break;
                }
                if (desc.Day > alreadyLoginDays)
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                this.累计登陆页签.gameObject.SetActive(false);
                return true;
            }
            this.累计登陆页签.gameObject.SetActive(true);
            return true;
        }

        private void OnActivenessItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if (ps.Length == 2)
                    {
                        int vcb = (int) ps[0];
                        VitalityTask task = ps[1] as VitalityTask;
                        item.GetComponent<D2DVitalityItem>().SetParams(vcb, task);
                    }
                    break;
            }
        }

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

        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn)
            {
                this.累计登录列表.TablePanel.alpha = 1f;
                this.活跃度列表.TablePanel.alpha = 1f;
            }
        }

        public void OnGuideToD2DLoginTab()
        {
            base.StartCoroutine("DoGuideWaitInited");
        }

        private void OnLoginItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if (ps.Length == 5)
                    {
                        D2DLoginItem component = item.GetComponent<D2DLoginItem>();
                        component.SetParams((int) ps[0], (int) ps[1], ps[2] as TwoData<int, byte>[], (bool) ps[3], this.累计登录列表.滚动视图);
                        if ((bool) ps[4])
                        {
                            this.指引箭头.transform.parent.parent = component.领取按钮.transform;
                            this.指引箭头.transform.parent.localPosition = Vector3.zero;
                            this.指引箭头动画.from = new Vector3(-60f, 0f, 0f);
                            this.指引箭头动画.to = new Vector3(-100f, 0f, 0f);
                            this.指引箭头.localPosition = new Vector3(-60f, 0f, 0f);
                            this.指引箭头.localScale = Vector3.one;
                            this.指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                            this.指引箭头.transform.parent.gameObject.SetActive(true);
                            component.OnItemReward += new D2DLoginItem.EventHandler(this.OnLoginReward);
                        }
                    }
                    break;
            }
        }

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
                List<int> list = new List<int>();
                if (AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays != null)
                {
                    list.AddRange(AutoSingleT<SharedDay2DayInfo>.Inst.D2DNotRewardDays);
                }
                GuideType processType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                bool flag = false;
                bool flag2 = false;
                Dictionary<D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc> datas = D2DLoginGiftLuaTable.Inst.Datas;
                using (Dictionary<D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc>.KeyCollection.Enumerator enumerator = datas.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        TwoData<int, byte>[] dataArray = datas[enumerator.Current][job];
                        if (list.Contains(enumerator.Current.Day))
                        {
                            bool flag3 = false;
                            if (!flag && (processType == GuideType.累计登录领取))
                            {
                                flag = true;
                                flag3 = true;
                            }
                            this.累计登录列表.AddItem(new object[] { enumerator.Current.Day, alreadyLoginDays, dataArray, true, flag3 });
                            flag2 = true;
                            continue;
                        }
                        if (enumerator.Current.Day > alreadyLoginDays)
                        {
                            this.累计登录列表.AddItem(new object[] { enumerator.Current.Day, alreadyLoginDays, dataArray, false, false });
                            flag2 = true;
                        }
                    }
                }
                if (flag2)
                {
                    this.累计登陆页签.gameObject.SetActive(true);
                    return;
                }
                this.累计登陆页签.gameObject.SetActive(false);
                this.活跃度页签.value = true;
            }
        }

        public void OnUpdateVitality()
        {
            if (this.mPage == 日常功能类型.活跃度)
            {
                this.累计登陆页.SetActive(false);
                this.活跃度页.SetActive(true);
                this.活跃度列表.ClearItem();
                Dictionary<VitalityLuaTable.KeyDesc, VitalityLuaTable.ValDesc> datas = VitalityLuaTable.Inst.Datas;
                Dictionary<int, VitalityTask> taskList = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.TaskList;
                Dictionary<int, VitalityTask> dictionary3 = new Dictionary<int, VitalityTask>();
                using (Dictionary<VitalityLuaTable.KeyDesc, VitalityLuaTable.ValDesc>.KeyCollection.Enumerator enumerator = datas.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        VitalityTask task;
                        if (taskList.ContainsKey(enumerator.Current.ID))
                        {
                            task = taskList[enumerator.Current.ID];
                        }
                        else
                        {
                            task = new VitalityTask(datas[enumerator.Current], true);
                        }
                        dictionary3.Add(enumerator.Current.ID, task);
                    }
                }
                List<KeyValuePair<int, VitalityTask>> list2 = new List<KeyValuePair<int, VitalityTask>>(dictionary3);
                list2.Sort(delegate (KeyValuePair<int, VitalityTask> v1, KeyValuePair<int, VitalityTask> v2) {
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
                dictionary3.Clear();
                for (int i = 0; i < list2.Count; i++)
                {
                    dictionary3.Add(list2[i].Key, list2[i].Value);
                }
                foreach (int num3 in dictionary3.Keys)
                {
                    this.活跃度列表.AddItem(new object[] { num3, dictionary3[num3] });
                }
                Dictionary<VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc> dictionary4 = VitalityGiftLuaTable.Inst.Datas;
                int value = AutoSingleT<SharedDay2DayInfo>.Inst.Vitalitys.Value;
                int num4 = 0;
                Dictionary<int, int> dictionary5 = new Dictionary<int, int>();
                职业类型 job = (职业类型) LocalPlayer.Inst.Job;
                int key = -1;
                using (Dictionary<VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc>.KeyCollection.Enumerator enumerator3 = dictionary4.Keys.GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        num4 = enumerator3.Current.Value;
                        if ((key < 0) && (num4 > value))
                        {
                            key = num4;
                        }
                        dictionary5.Add(num4, dictionary4[enumerator3.Current][job]);
                    }
                }
                if (key < 0)
                {
                    this.还差活跃度.transform.parent.gameObject.SetActive(false);
                    this.已领取全部活跃度礼包.SetActive(true);
                }
                else
                {
                    this.已领取全部活跃度礼包.SetActive(false);
                    this.还差活跃度.transform.parent.gameObject.SetActive(true);
                    this.还差活跃度.text = (key - value).ToString();
                }
                this.当前活跃度.text = value.ToString();
                this.活跃度进度.value = ((float) value) / ((float) num4);
                for (int j = 0; j < this.mVitGiftList.Count; j++)
                {
                    UnityEngine.Object.Destroy(this.mVitGiftList[j].gameObject);
                }
                this.mVitGiftList.Clear();
                bool flag = false;
                GuideType type2 = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                using (Dictionary<int, int>.KeyCollection.Enumerator enumerator4 = dictionary5.Keys.GetEnumerator())
                {
                    while (enumerator4.MoveNext())
                    {
                        int current = enumerator4.Current;
                        GameObject obj2 = UnityEngine.Object.Instantiate(this.活跃度礼包模板) as GameObject;
                        obj2.SetActive(true);
                        obj2.transform.parent = this.活跃度礼包模板.transform.parent;
                        obj2.transform.localPosition = this.活跃度礼包模板.transform.localPosition;
                        obj2.transform.localScale = Vector3.one;
                        D2DVitalityGiftItem item = obj2.GetComponent<D2DVitalityGiftItem>();
                        item.SetParams(dictionary5[current], current, num4, this.mVitValueMaxWidth);
                        this.mVitGiftList.Add(item);
                        if (((type2 == GuideType.活跃度完成) && !flag) && (value >= current))
                        {
                            this.指引箭头.transform.parent.parent = obj2.transform;
                            this.指引箭头.transform.parent.localPosition = Vector3.zero;
                            this.指引箭头动画.from = new Vector3(-8f, 60f, 0f);
                            this.指引箭头动画.to = new Vector3(-8f, 100f, 0f);
                            this.指引箭头.localPosition = new Vector3(-8f, 60f, 0f);
                            this.指引箭头.localScale = Vector3.one;
                            this.指引箭头.localRotation = SharedGlobalParams.IdentityQuat;
                            this.指引箭头.transform.parent.gameObject.SetActive(true);
                            flag = true;
                        }
                    }
                }
            }
        }
    }
}
