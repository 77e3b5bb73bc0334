/*
 * Drives the activity center window, which has a daily page and a timed page chosen by two
 * toggles; mPage records the open page so refreshes rebuild only that one. Both pages are rebuilt
 * from the lists in SharedActivityInfo, and each row is indexed by activity ID so later server
 * updates reach the matching row. A beginner-guide arrow is moved between the timed tab and a
 * daily row's go button, driven by the current SharedGuideList step. Corner badges on the tabs
 * show whether rewards are waiting, and the cached activity info is dropped when the view is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using UnityEngine;
using Assets.Script.UIView.Popup;
using Scrolling;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Activity
{
    public class ActivityView : UISingleViewFadePanel<ActivityView>
    {
        /// <summary>
        /// Starts at max, which matches no case in OnRefushUI, so refreshes rebuild nothing until a
        /// tab has been selected through OnChangePage.
        /// </summary>
        private 活动类型 mPage = 活动类型.max;

        /// <summary>
        /// Only the rows of the page being shown are kept; both maps are cleared whenever either
        /// page is rebuilt.
        /// </summary>
        private Dictionary<int, ActivityD2DItem> mD2DItemList = new Dictionary<int, ActivityD2DItem>();
        private Dictionary<int, ActivityTimerTitelItem> mTimerItemList = new Dictionary<int, ActivityTimerTitelItem>();

        public GameObject 每日活动页;
        public GameObject 限时活动页;

        // 每日活动
        /// 活动物品列表
        public ScrollTableView 每日列表;
        
        // 限时活动
        /// 活动列表
        public ScrollViewport 滚动_限时;
        public ScrollTable 限时列表;
        /// 链接图标
        public GameObject 限时活动模板;

        public UIToggle 每日活动页签;
        public UIToggle 限时活动页签;

        public GameObject 每日角标;
        public GameObject 限时角标;

        public Transform 指引箭头;			// 新手指引箭头
        public TweenPosition 指引箭头动画;

        public bool InD2DPage { get { return 每日活动页签.value; } }

        protected override bool InitView()
        {
            if (!base.InitView()) return false;
            
            // The timed-list panel is forced fully visible when the view is set up.
            滚动_限时.panel.alpha = 1;

            指引箭头.gameObject.SetActive(false);

            // 每日
			每日列表.OnItemOpt += OnItemOpt;

            //更新角标
            OnUpdateCanEnterD2DIcons(ActivityView.CanEnterD2D());
            OnUpdateCanRewardTimerIcons(ActivityView.CanRewardTimer());
            return true;
        }

        /// <summary>
        /// 页面间切换
        /// </summary>
        public void OnChangePage()
        {
            // 是当前的页面切换通知不处理.
            if (!UIToggle.current.value) return;

            // The same handler serves both toggles, so the sender is identified by comparing
            // UIToggle.current with each tab.
            if (UIToggle.current == 每日活动页签)
            {
                mPage = 活动类型.每日;

                限时活动页.SetActive(false);
                每日活动页.SetActive(true);

                UpdateDay2DayView();
            }
            else if (UIToggle.current == 限时活动页签)
            {
                mPage = 活动类型.限时;

                每日活动页.SetActive(false);
                限时活动页.SetActive(true);

                // Switching tabs passes true so the timed list scrolls back to its start;
                // OnRefushUI passes false to keep the current scroll.
                UpdateTimerView(true);
            }
        }

        public override bool OnRefushUI(params object[] ps)
        {
            限时角标.SetActive(CanRewardTimer());

            switch (mPage)
            {
                case 活动类型.每日: UpdateDay2DayView(); break;
                case 活动类型.限时: UpdateTimerView(false); break;
            }

            return true;
        }

        /// <summary>
        /// 限时活动中的详情任务完成引导到限时活动页签
        /// </summary>
		public void OnGuideToTimerTab()
		{
            // Started by name as a coroutine because the view may not be initialised or showing
            // yet when the guide asks for the arrow.
            StartCoroutine("DoGuideWaitInited");
		}

        IEnumerator DoGuideWaitInited()
        {
            // Polls once per frame until both base-class flags are set.
            while (!mInited || !mReadyShowing)
                yield return 0;

            指引箭头.parent = 限时活动页签.transform;
            指引箭头动画.from = new Vector3(-80, 0, 0);
            指引箭头动画.to = new Vector3(-120, 0, 0);

            // The starting position equals the tween's from value, so the arrow bounces between x
            // = -80 and -120 under the timed tab without a jump.
            指引箭头.localPosition = new Vector3(-80, 0, 0);
			指引箭头.localScale = Vector3.one;

            指引箭头.gameObject.SetActive(true);
        }

        /// <summary>
        /// 请求更新每日数据
        /// </summary>
        public void OnUpdateD2DList()
        {
            // Ignored while the timed page is open; the daily data is reset and rebuilt only when
            // its page is visible.
            if (mPage == 活动类型.每日)
            {
                // 活动中心单独刷新
                SharedActivityInfo.Inst.ResetD2DData();
                UpdateDay2DayView();
            }
        }

        public void OnUpdateD2DInfo(ActivityInfo info)
        {
            // Only rows currently on screen are updated; an ID with no row is ignored.
            if (mD2DItemList.ContainsKey(info.ID))
                mD2DItemList[info.ID].SetParam(info);
        }

        public void OnUpdateTimerInfo(ActivityInfo info)
        {
            // Passes true here, while rows are first built with false in AddTimerItem.
            if (mTimerItemList.ContainsKey(info.ID))
                mTimerItemList[info.ID].SetParam(info, true);
        }

        /// <summary>
        /// 刷新-每日活动页
        /// </summary>
        public void UpdateDay2DayView()
        {
            // Rows are not created here; AddItem makes the table raise OnItemOpt, which fills
            // mD2DItemList.
            mD2DItemList.Clear();
            mTimerItemList.Clear();

            每日列表.ClearItem();
            var li = SharedActivityInfo.Inst[活动类型.每日];
            for (int i = 0; i < li.Count; ++i)
            {
                this.每日列表.AddItem(li[i]);
            }
        }

		/// <summary>
		/// Only add and insert are handled; other table operations leave the ID map unchanged.
		/// </summary>
		void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
		{
			switch (opt)
			{
				case TableItemOpt.add:
				case TableItemOpt.insert:
					// The row's data is expected as the first extra argument; anything other than
					// an ActivityInfo is skipped.
					var info = ps[0] as ActivityInfo;
					if (info != null)
					{
						ActivityD2DItem d2d = item.GetComponent<ActivityD2DItem>();
                        d2d.OnInfoGottaed += OnItemInfoGottaed;
						d2d.SetParam(info);
						// Dictionary.Add throws on a repeated key, so IDs within the daily list
						// must be distinct.
						mD2DItemList.Add(info.ID, d2d);
					}
					break;
			}
		}

        /// <summary>
		/// 活动详情获取完成.
		/// </summary>
        void OnItemInfoGottaed(活动绑定功能类型 t, ActivityD2DItem item)
		{
            // 引导: 无尽活动协议返回到达时做的动作.
            var processType = SharedGuideList.Inst.ProcessType;
            // The arrow is shown only when the loaded row's bound function matches the guide step
            // in progress, either endless challenge or the wealth-god event.
            if ((t == 活动绑定功能类型.无尽挑战 && processType == GuideType.无尽挑战开启)
                || (t == 活动绑定功能类型.天降财神 && processType == GuideType.天降财神开启))
            {
                // 引导动作：指引动画是在代码里做的.

                指引箭头.parent = item.前往按钮.transform;
                指引箭头动画.from = new Vector3(-60, 0, 0);
                指引箭头动画.to = new Vector3(-100, 0, 0);

                指引箭头.localPosition = new Vector3(-60, 0, 0);
                指引箭头.localScale = Vector3.one;

                指引箭头.gameObject.SetActive(true);
                // Clicking this row's go button then ends the guide step and hides the arrow
                // through OnGoToBtnClick.
                item.OnGoToBtnClick += OnGoToBtnClick;
            }
        }

        /// <summary>
        /// 每日活动中任一"前往"按钮点击.
        /// </summary>
        void OnGoToBtnClick()
        {
            // Setting max clears the current guide step.
            SharedGuideList.Inst.ProcessType = GuideType.max;
            指引箭头.gameObject.SetActive(false);
        }

        /// <summary>
        /// 刷新-限时活动页
        /// </summary>
        public void UpdateTimerView(bool resetPos)
        {
            // 引导-有可能在这里停红点.
            if (SharedGuideList.Inst.ProcessType == GuideType.限时活动)
            {
                // Reaching the timed page completes the guide step that pointed at its tab.
                SharedGuideList.Inst.ProcessType = GuideType.max;
                指引箭头.gameObject.SetActive(false);
            }

            mD2DItemList.Clear();
            mTimerItemList.Clear();

            限时列表.Clear();
            var li = SharedActivityInfo.Inst[活动类型.限时];
            for (int i = 0; i < li.Count; ++i)
            {
                AddTimerItem(li[i], resetPos);
            }

            if (resetPos) 滚动_限时.ResetPosition();
            
            // The badge is recomputed after every rebuild, so it follows the latest CanRewrad
            // flags.
            OnUpdateCanRewardTimerIcons(ActivityView.CanRewardTimer());
        }

        /// <summary>
        /// 添加限时活动Item
        /// </summary>
        /// <param name="info"></param>
        /// <param name="resetPos"></param>
        void AddTimerItem(ActivityInfo info, bool resetPos)
        {
            // Null entries in the timed list are skipped and get no row.
            if (info == null) return;
            GameObject go = NGUITools.AddChild(限时列表.gameObject, 限时活动模板.gameObject);
            // The template is cloned as a child of the table and the clone is activated
            // explicitly.
            go.SetActive(true);
            var item = go.GetComponent<ActivityTimerTitelItem>();
            item.SetParam(info, false);
            mTimerItemList.Add(info.ID, item);

            if (resetPos)
                限时列表.repositionNow = true;
        }

        /// <summary>
        /// 限时标题点击
        /// </summary>
        public void OnTimerTitleClick()
        {
            bool checkd = UIToggle.current.value;
            var titelItem = UIToggle.current.GetComponentInParent<ActivityTimerTitelItem>();
            // Unchecking a title folds its row immediately; checking it only sends a request, and
            // the row is filled later through OnUpdateTimerInfo.
            if (!checkd)
            {
                titelItem.OnUnfold(false, null);
            }
            else
            {
                var actInfo = SharedActivityInfo.Inst[titelItem.ActID];
                // No request is sent for an ID that SharedActivityInfo does not know.
                if (actInfo != null)
                {
                    TcpIPNetwork.Inst.SendMessage(
                        C2S_Msg_LockScreen<C2S_GetActivityInfo>.Create(titelItem.ActID));
                }
            }
        }

        /// <summary>
        /// 有奖励可领取
        /// </summary>
        /// <returns></returns>
        public static bool CanEnterD2D()
        {
            return false;
        }
        
        /// <summary>
        /// 有限时奖励
        /// </summary>
        /// <returns></returns>
        public static bool CanRewardTimer()
        {
            // Returns true as soon as any timed activity has CanRewrad set; an empty list gives
            // false.
            var li = SharedActivityInfo.Inst[活动类型.限时];
            for(int i = 0; i < li.Count; ++i)
            {
                if (li[i].CanRewrad)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 更新每日角标显示
        /// </summary>
        /// <param name="can"></param>
        public void OnUpdateCanEnterD2DIcons(bool can)
        {
            每日角标.SetActive(can);
        }

        /// <summary>
        /// 更新限时角标显示
        /// </summary>
        /// <param name="can"></param>
        public void OnUpdateCanRewardTimerIcons(bool can)
        {
            限时角标.SetActive(can);
        }

        protected override void DestroyImpl()
        {
            base.DestroyImpl();
            // The shared activity cache is emptied along with the view.
            SharedActivityInfo.Inst.ClearActivityInfo();
        }

    }
}
