/*
 * Drives a fading singleton panel that lists multiplayer copy-scene chapters under two toggle
 * pages (elite and trial), plus the rooms of whichever instance is selected. A page switch or
 * refresh calls UpdateCopySceneList, which rebuilds 副本列表. Its item callback OnCSItemOpt configures
 * each chapter item and registers it in mCopySceneList. Once the list settles, OnCSListOvered
 * picks one item to select, and item selection reaches OnClipSelected, which fills 房间列表 from
 * SharedCopyScenesInfo. The join and create actions first pass CheckCanEnter, then send
 * enter/create messages or open a popup. A single guide arrow (指引箭头) is reparented between the
 * trial tab, a chapter item and the create-room button as a guide progresses.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.CopyScene
{
    class MultiCopySceneView : UISingleViewFadePanel<MultiCopySceneView>
    {
        /// <summary>
        /// Static, so it outlives a single view instance; InitView resets it to 0, and
        /// OnClipSelected overwrites it with the chosen instance ID.
        /// </summary>
        static private System.Int32 mSelectedInstID = -1;
        /// <summary>
        /// One-shot request consumed by InitView: if true when the view initialises, the trial page
        /// is opened after fade-in and the flag is cleared.
        /// </summary>
        public bool 跳到试炼 = false;
        public Scrolling.ScrollTableView 副本列表;
        public Scrolling.ScrollTableView 房间列表;
        public UIToggle 精英副本页;
        public UIToggle 试炼副本页;
        public UnityEngine.GameObject 精英角标;
        public UnityEngine.GameObject 试炼角标;
        public UIButton 快速加入按钮;
        public UIButton 创建房间按钮;
        public UnityEngine.GameObject 进入;
        public UnityEngine.GameObject 购买;
        public UILabel 暂无房间标签;
        public UILabel 试炼副本重置;
        public MultiCSUnlockRichTextView 解锁条件;
        public UnityEngine.Transform 指引箭头;
        public TweenPosition 指引箭头动画;
        /// <summary>
        /// Remembered between OnJoinRoom and its popup callback, which sends it once the join
        /// dialog is confirmed.
        /// </summary>
        string mSelectedRoomID = System.String.Empty;
        /// <summary>
        /// Chapter index to reselect after a rebuild; stored as a byte, so a scroll index of 256
        /// would wrap to 0.
        /// </summary>
        byte mSelectChapterIndex = 0;
        /// <summary>
        /// Keyed by the chapter's first clip ID (ClipList[0]), while lookups use mSelectedInstID,
        /// so an entry is found only when the selected instance is a chapter's first clip. Add
        /// throws if two chapters share a first clip.
        /// </summary>
        Dictionary<System.Int32, MultiCopySceneItem> mCopySceneList = new Dictionary<System.Int32, MultiCopySceneItem>();
        /// <summary>
        /// True while DoResetTrainTime's countdown loop is running; it keeps a second copy of the
        /// loop from starting.
        /// </summary>
        System.Boolean mTrainChapRestTimer = false;
        /// <summary>
        /// A value above 0 asks OnCSListOvered to select that chapter ID; OnCSListOvered sets it
        /// back to -1 once it has been used.
        /// </summary>
        int mAutoSelChapter = 0;
        public int 自动选中章节
        {
            set { mAutoSelChapter = value; }
            get { return mAutoSelChapter; }
        }
        /// <summary>
        /// Resets the static selection, prepares the arrow's panel so its widgets can move and are
        /// fully opaque, hides the arrow, and hooks the table callbacks before any item is added.
        /// </summary>
        protected override bool InitView()
        {
            if (false == base.InitView())
            { return false; }
            mSelectedInstID = 0;
            var p = 指引箭头.GetComponent<UIPanel>();
            if (null != p)
            {
                p.widgetsAreStatic = false;
                p.alpha = 1;
            }
            指引箭头.gameObject.SetActive(false);
            副本列表.OnItemOpt += this.OnCSItemOpt;
            副本列表.OnItemOvered += this.OnCSListOvered;
            房间列表.OnItemOpt += this.OnRoomItemOpt;
            if (跳到试炼)
            {
                StartCoroutine(DoWaitChangeToTrainPage());
                跳到试炼 = false;
            }
            // Reapplied to 分配模式.掷点分配 every time the view initialises.
            SharedCopyScenesInfo.LastRoomAssignMode = 分配模式.掷点分配;
            return true;
        }
        public void OnGuideToTrainTab()
        {
            StartCoroutine("DoGuideWaitInited");
        }
        /// <summary>
        /// Polls each frame until the view is both initialised and ready to show, so the arrow is
        /// not placed under a tab that is not yet laid out. It is started by name, as a string.
        /// </summary>
        IEnumerator DoGuideWaitInited()
        {
            while (!mInited || !mReadyShowing)
            {
                yield return 0;
            }
            // Points the arrow at the trial tab. It is rotated 90 degrees, unlike the 270 degrees
            // used when it points at a chapter item.
            指引箭头.parent = 试炼副本页.transform;
            指引箭头动画.from = new Vector3(-80, 0, 0);
            指引箭头动画.to = new Vector3(-120, 0, 0);
            指引箭头.localPosition = new Vector3(-80, 0, 0);
            指引箭头.localScale = Vector3.one;
            指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
            指引箭头.gameObject.SetActive(true);
        }
        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();
            this.OnRefushUI();
        }
        /// <summary>
        /// Waits one frame, then until fade-in ends, before switching to the trial toggle.
        /// </summary>
        IEnumerator DoWaitChangeToTrainPage()
        {
            yield return 0;
            while (mFadeIn)
            {
                yield return 0;
            }
            试炼副本页.value = true;
        }
        /// <summary>
        /// Rebuilds the list for whichever page toggle is on; if neither is on, nothing happens. It
        /// always returns true.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            if (精英副本页.value)
            { UpdateCopySceneList(AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.EliteChapIDs, 副本类型.精英副本); }
            else if (试炼副本页.value)
            { UpdateCopySceneList(AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.TrainChapIDs, 副本类型.试炼副本); }
            return true;
        }
        /// <summary>
        /// Re-runs selection for the current instance with chapter ID 0, so the room list refreshes
        /// without touching LaseSelChaptID, and locked is passed as false.
        /// </summary>
        public void OnUpdateRooms()
        {
            if (mCopySceneList.ContainsKey(mSelectedInstID))
            {
                var item = mCopySceneList[mSelectedInstID];
                if (null != item)
                {
                    OnClipSelected(0, mSelectedInstID, false, item.CanEnter, item.CanBuy);
                }
            }
        }
        public void OnChangePage()
        {
            // UIToggle fires for the toggle being switched off as well; only the one turning on is
            // handled.
            if (false == UIToggle.current.value)
            { return; }
            if (精英副本页 == UIToggle.current)
            {
                AutoSingleT<SharedCopyScenesInfo>.Inst.LastInTrain = false;
                UpdateCopySceneList(AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.EliteChapIDs, 副本类型.精英副本);
            }
            else if (试炼副本页 == UIToggle.current)
            {
                AutoSingleT<SharedCopyScenesInfo>.Inst.LastInTrain = true;
                UpdateCopySceneList(AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.TrainChapIDs, 副本类型.试炼副本);
                指引箭头.gameObject.SetActive(false);
            }
            // Discards the scroll index that UpdateCopySceneList recorded from the old list, so
            // the new page starts at index 0.
            mSelectChapterIndex = 0;
        }
        /// <summary>
        /// Lists the given chapter IDs first, in array order, then every other chapter in
        /// ChapterLuaTable whose InsType matches the page. A null array leaves only the
        /// table-derived chapters.
        /// </summary>
        void UpdateCopySceneList(int[] insList, 副本类型 type)
        {
            if (!mReadyShowing)    //杜绝掉线后槽中报错！
            {
                return;
            }
            switch (type)
            {
                case 副本类型.精英副本:
                    SharedCopyScenesInfo.AddNewElites = false;
                    break;
                // Opening the trial page restarts the countdown: the running coroutine is stopped
                // by name and the guard flag is cleared first, otherwise DoResetTrainTime would
                // return at once.
                case 副本类型.试炼副本:
                    SharedCopyScenesInfo.AddNewTrains = false;
                    StopCoroutine("DoResetTrainTime");
                    mTrainChapRestTimer = false;
                    StartCoroutine("DoResetTrainTime");
                    break;
                default:
                    break;
            }
            // Called after the page's new-chapter flag was cleared above, so the badge of the page
            // being opened is hidden.
            OnUpdateNewItemIcon();
            if (false == 副本列表.IsEmpty)
            {
                // Captures the current scroll position before ClearItem, so OnCSListOvered can
                // reselect the same row.
                mSelectChapterIndex = (byte)副本列表.ScrollOnIndex;
            }
            副本列表.ClearItem();
            mCopySceneList.Clear();
            // When an instance is remembered but no chapter was requested, the instance is mapped
            // to its chapter ID so that chapter is auto-selected.
            if (mSelectedInstID > 0 && 自动选中章节 <= 0)
            { 自动选中章节 = ChapterLuaTable.Inst.GetIDWithInstID(mSelectedInstID); }
            List<int> unlist = new List<int>();
            if (insList != null)
            {
                for (int i = 0; i < insList.Length; i++)
                {
                    副本列表.AddItem(insList[i]);
                    unlist.Add(insList[i]);
                }
            }
            foreach (var key in ChapterLuaTable.Inst.Datas.Keys)
            {
                if (unlist.Contains(key.ID))
                { continue; }
                var val = ChapterLuaTable.Inst[key.ID];
                if (null == val) { continue; }
                if (val.InsType != type) { continue; }
                副本列表.AddItem(key.ID);
            }
        }
        /// <summary>
        /// Shows the time until the trial reset, refreshing once a minute. It re-reads
        /// TrainResetTimer each pass and ends when it reaches 0 or below. Example: 90061 s gives
        /// day 1, remainder 3661, hour 01, remainder 61, minute 01. If the timer is already 0, the
        /// label is left unchanged.
        /// </summary>
        IEnumerator DoResetTrainTime()
        {
            if (false == mTrainChapRestTimer)
            {
                mTrainChapRestTimer = true;
                CopySceneChaps info = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps;
                int timer = info.TrainResetTimer;
                int oneHour = 3600;
                int oneDay = 24 * oneHour;
                while (timer > 0)
                {
                    int tmpSec = 0;
                    int hour = 0;
                    int min = 0;
                    int day = 0;
                    day = timer / oneDay;
                    tmpSec = timer % oneDay;
                    hour = tmpSec / oneHour;
                    tmpSec = tmpSec % oneHour;
                    min = tmpSec / 60;
                    试炼副本重置.text = (day + SharedShowStrings.天.ToString() + hour.ToString("D2") + SharedShowStrings.小时.ToString() + min.ToString("D2") + SharedShowStrings.分钟.ToString());
                    yield return new WaitForSeconds(60);
                    timer = info.TrainResetTimer;
                }
                mTrainChapRestTimer = false;
            }
        }
        /// <summary>
        /// On add/insert, ps must hold exactly the chapter ID. The item's lock state is computed,
        /// the item is registered, and the guide arrow may be attached to it.
        /// </summary>
        void OnCSItemOpt(System.Int32 index, Scrolling.TableItemOpt opt, UnityEngine.GameObject item, params System.Object[] ps)
        {
            switch (opt)
            {
                case Scrolling.TableItemOpt.add:
                case Scrolling.TableItemOpt.insert:
                    if (null == ps || ps.Length != 1) { return; }
                    System.Int32 chapID = (System.Int32)ps[0];
                    var csitem = item.GetComponent<MultiCopySceneItem>();
                    if (null != csitem)
                    {
                        csitem.OnSelected += this.OnClipSelected;
                        var chapItem = ChapterLuaTable.Inst[chapID];
                        if (chapItem != null)
                        {
                            // In this block locked actually means "open": it is true when the
                            // prerequisite instance is completed, or when there is none, and the
                            // level is high enough. It is inverted when passed to SetData.
                            List<int> ids = AutoSingleT<SharedCopyScenesInfo>.Inst.CompleteCopySceneID;
                            int checkId = 0;
                            bool locked = false;
                            if (chapItem.NeedInsIDs.Length <= 0)
                            {
                                locked = true;

                            }
                            else
                            {
                                // With several prerequisites, one is chosen by the player's job.
                                // For example, with 3 entries and Job 1, NeedInsIDs[1] is checked,
                                // so Job must be a valid index.
                                if (chapItem.NeedInsIDs.Length == 1)
                                { checkId = chapItem.NeedInsIDs[0]; }
                                else
                                { checkId = chapItem.NeedInsIDs[LocalPlayer.Inst.Job]; }
                                locked = ids.Contains(checkId);
                            }
                            locked &= LocalPlayer.Inst.Lvl >= chapItem.UnlockLv;
                            csitem.SetData(chapID, index, false == locked, 精英副本页.value);
                            mCopySceneList.Add(chapItem.ClipList[0], csitem);
                        }
                        //是否有向导
                        //是否是对应的副本
                        var gtype = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                        if ((精英副本页.value && gtype == GuideType.可完成的精英副本)
                            || (试炼副本页.value && gtype == GuideType.可完成的试练副本))
                        {
                            if (false == (指引箭头.gameObject.activeSelf))
                            {
                                mGuideToChapID = chapID;
                                指引箭头.parent = item.transform;
                                指引箭头动画.from = new Vector3(60, 0, 0);
                                指引箭头动画.to = new Vector3(160, 0, 0);
                                指引箭头.localPosition = new Vector3(60, 0, 0);
                                指引箭头.localScale = Vector3.one;
                                指引箭头.localRotation = SharedGlobalParams.QuayRoatZ270;
                                指引箭头.gameObject.SetActive(true);
                                csitem.OnSelecteGuide += this.OnClipSelecteGuide;
                            }
                        }
                    }
                    break;   
            }
        }
        /// <summary>
        /// Runs when the table settles; it only acts when the content changed. It selects one
        /// chapter and scrolls to it.
        /// </summary>
        void OnCSListOvered(System.Boolean changed, ref System.Boolean resetScrollPos)
        {
            if (changed == false)
            { return; }
            // Without an auto-select chapter, an item is taken when its index matches the
            // remembered one or is 0, whichever comes first in enumeration. With one, only a
            // matching 章节ID is taken, overriding the index match.
            System.Boolean sel = false;
            //优先选择上次选中的
            foreach (var key in mCopySceneList.Keys)
            {
                var item = mCopySceneList[key];
                if (mSelectChapterIndex == item.Index)
                {
                    sel = true;
                }
                if (自动选中章节 > 0)
                {
                    sel = (自动选中章节 == item.章节ID);
                }
                else if (false == sel)
                {
                    sel = (item.Index == 0);
                }
                if (sel)
                {
                    mSelectChapterIndex = (byte)item.Index;
                    UIToggle t = item.GetComponent<UIToggle>();
                    if (null != t)
                    {
                        // An already-on toggle would not fire again when set to true, so its
                        // selection handler is called directly with UIToggle.current set for the
                        // duration of the call.
                        if (t.value)
                        {
                            UIToggle.current = t;
                            item.OnSelection();
                            UIToggle.current = null;
                        }
                        else
                        {
                            t.value = true;
                        }
                    }
                    break;
                }
            }
            // Fallback when nothing matched, such as an auto-select chapter that is absent from
            // this page: the item at index 0 is selected.
            if (false == sel)
            {
                foreach (var key in mCopySceneList.Keys)
                {
                    var item = mCopySceneList[key];
                    if (item.Index == 0)
                    {
                        mSelectChapterIndex = (byte)item.Index;
                        UIToggle t = item.GetComponent<UIToggle>();
                        if (null != t)
                        {
                            if (t.value)
                            {
                                UIToggle.current = t;
                                item.OnSelection();
                                UIToggle.current = null;
                            }
                            else
                            {
                                t.value = true;
                            }
                        }
                        break;
                    }
                }
            }
            副本列表.ResetPosWithIndex(mSelectChapterIndex);
            // Both requests are consumed here, so the next rebuild starts from defaults unless
            // they are set again.
            自动选中章节 = -1;
            mSelectChapterIndex = 0;
        }
        /// <summary>
        /// Locked chapters show their unlock conditions and disable both room buttons. Open
        /// chapters show Enter, or Buy only when entry is used up but buying is possible, and list
        /// the instance's rooms. A null or empty room set shows the "no rooms" label.
        /// </summary>
        void OnClipSelected(System.Int32 capID, System.Int32 insID, System.Boolean locked, System.Boolean canEnter, System.Boolean canBuy)
        {
            if (capID > 0)
            { AutoSingleT<SharedCopyScenesInfo>.Inst.LaseSelChaptID = capID; }
            mSelectedInstID = insID;
            房间列表.ClearItem();
            if (locked)
            {
                暂无房间标签.gameObject.SetActive(false);
                解锁条件.章节ID = capID;
                解锁条件.gameObject.SetActive(true);
                解锁条件.更新属性 = true;
                快速加入按钮.isEnabled = false;
                创建房间按钮.isEnabled = false;
            }
            else
            {
                解锁条件.gameObject.SetActive(false);
                进入.SetActive(true);
                购买.SetActive(false);
                if (false == canEnter && canBuy)
                {
                    进入.SetActive(false);
                    购买.SetActive(true);
                }
                快速加入按钮.isEnabled = true;
                创建房间按钮.isEnabled = true;
                var rooms = AutoSingleT<SharedCopyScenesInfo>.Inst[insID];
                if (null == rooms || rooms.Count <= 0)
                {
                    暂无房间标签.gameObject.SetActive(true);
                    return;
                }
                暂无房间标签.gameObject.SetActive(false);
                foreach (var key in rooms.Keys)
                {
                    房间列表.AddItem(key, rooms[key]);
                }
            }
        }
        #region 指引直接找到可进入的副本
        int mGuideToChapID = -1;
        /// <summary>
        /// Reacts only to the chapter the arrow was placed on. Once that chapter is open, the arrow
        /// moves to the create-room button if entry or buying is possible; otherwise it stays
        /// hidden.
        /// </summary>
        void OnClipSelecteGuide(System.Int32 capID, System.Boolean locked, System.Boolean canEnter, System.Boolean canBuf)
        {
            if (locked)
            { return; }
            if (mGuideToChapID != capID)
            { return; }
            指引箭头.gameObject.SetActive(false);
            if (canEnter || canBuf)
            {
                指引箭头.parent = 创建房间按钮.transform;
                指引箭头动画.from = new Vector3(-60, 0, 0);
                指引箭头动画.to = new Vector3(-100, 0, 0);
                指引箭头.localPosition = new Vector3(-60, 0, 0);
                指引箭头.localScale = Vector3.one;
                指引箭头.localRotation = SharedGlobalParams.QuayRoatZ90;
                指引箭头.gameObject.SetActive(true);
            }
        }
        #endregion
        /// <summary>
        /// ps carries the key and room passed by 房间列表.AddItem(key, rooms[key]). ps[1] must be a
        /// CopySceneRoom; it is cast to PlayerCopySceneRoom for SetData, and if it is not that
        /// type, SetData receives null.
        /// </summary>
        void OnRoomItemOpt(System.Int32 index, Scrolling.TableItemOpt opt, UnityEngine.GameObject item, params System.Object[] ps)
        {
            switch (opt)
            {
                case Scrolling.TableItemOpt.add:
                case Scrolling.TableItemOpt.insert:
                    if (null == ps || ps.Length != 2) { return; }
                    CopySceneRoom inslist = ps[1] as CopySceneRoom;
                    if(null == inslist) { return; }
                    var ritem = item.GetComponent<Logic.ViewModels.MultiCopySceneRoomItem>();
                    if (null != ritem)
                    {
                        ritem.SetData(ps[1] as PlayerCopySceneRoom, index);
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns the registered item for the selected instance through item. Without VIP, used-up
        /// entries are refused. With VIP, entries are refused only when both entering and buying
        /// are used up, and the message drops the upgrade hint at VIP 10 and above. A VIP player
        /// who can still buy passes, so callers open the buy popup.
        /// </summary>
        bool CheckCanEnter(ref MultiCopySceneItem item)
        {
            if (false == mCopySceneList.ContainsKey(mSelectedInstID))
            { return false; }
            item = mCopySceneList[mSelectedInstID];
            if (null == item) { return false; }
            int vipLv = AutoSingleT<SharedVipInfo>.Inst.VipLv;
            if (vipLv <= 0 && false == item.CanEnter)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.今日副本可完成次数为0.ToString() + "！" + SharedShowStrings.提升VIP等级可购买额外的每日完成次数.ToString());
                return false; 
            }
            if (vipLv > 0 && false == item.CanEnter && false == item.CanBuy)
            {
                if(vipLv < 10)
                { PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.今日可购买次数已经耗尽.ToString() + "，" + SharedShowStrings.提升VIP等级可增加每日额外购买的完成次数.ToString()); }
                else
                { PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.今日可购买次数已经耗尽.ToString() + "。"); }
                return false;
            }
            return true;
        }
        public void OnFastJoinRoom()
        {
            MultiCopySceneItem item = null;
            if (false == CheckCanEnter(ref item)) { return; }
            // Quick join sends empty strings for both the room ID and the third field, leaving the
            // room choice to the server side of the message.
            if (mSelectedInstID < 0)
            { return; }
            if (LocalPlayer.Inst.InRingState) { return; }
            if (false == item.CanEnter)
            {
                PopupDialogView.Popup(弹框类型.购买副本次数, true, mSelectedInstID, item.BuyPrices);
            }
            else
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(mSelectedInstID, System.String.Empty, System.String.Empty));
            }
        }
        public void OnJoinRoom(System.Boolean locked, System.String roomID)
        {
            MultiCopySceneItem item = null;
            if (false == CheckCanEnter(ref item))
            { return; }
            if (LocalPlayer.Inst.InRingState) { return; }
            if (false == item.CanEnter)
            {
                PopupDialogView.Popup(弹框类型.购买副本次数, true, mSelectedInstID, item.BuyPrices);
            }
            else
            {
                // Stored before the popup opens, because the popup's callback sends it later.
                mSelectedRoomID = roomID;
                if (locked)
                {
                    PopupDialogView.Popup(弹框类型.加入房间, this.OnJoinRoom);
                }
                else
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(mSelectedInstID, mSelectedRoomID, System.String.Empty));
                    指引箭头.gameObject.SetActive(false);
                    AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
                }
            }
        }
        /// <summary>
        /// Popup callback for a locked room. ps[0] is the string entered in the dialog and goes as
        /// the third message field; a cancel sends nothing.
        /// </summary>
        System.Boolean OnJoinRoom(弹框按钮 t, params System.Object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                if (LocalPlayer.Inst.InRingState) { return true; }
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(mSelectedInstID, mSelectedRoomID, ps[0] as System.String));
                指引箭头.gameObject.SetActive(false);
                AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
            }
            return true;
        }
        /// <summary>
        /// The ring-state check comes first here, unlike the join paths. The guide arrow and guide
        /// type are cleared as soon as the create dialog opens, before it is confirmed.
        /// </summary>
        public void OnCreateRoom()
        {
            if (LocalPlayer.Inst.InRingState) { return; }
            MultiCopySceneItem item = null;
            if (false == CheckCanEnter(ref item)) { return; }
            if (false == item.CanEnter)
            {
                PopupDialogView.Popup(弹框类型.购买副本次数, true, mSelectedInstID, item.BuyPrices);
            }
            else
            {
                PopupDialogView.Popup(弹框类型.创建房间, this.OnCreateRoom);
                指引箭头.gameObject.SetActive(false);
                AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
            }
        }
        /// <summary>
        /// On confirm, sends a create request for the selected instance with ps[0], the string from
        /// the dialog, as the second argument.
        /// </summary>
        System.Boolean OnCreateRoom(弹框按钮 t, params System.Object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                if (LocalPlayer.Inst.InRingState) { return true; }
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopySceneRoom>.Create(mSelectedInstID, ps[0] as System.String));
            }
            return true;
        }
        /// <summary>
        /// Each page badge mirrors its static new-chapter flag; UpdateCopySceneList clears the flag
        /// of the page it opens.
        /// </summary>
        public void OnUpdateNewItemIcon()
        {
            //解锁角标
            if (SharedCopyScenesInfo.AddNewElites)
            { 精英角标.SetActive(true); }
            else
            { 精英角标.SetActive(false); }
            //解锁角标
            if (SharedCopyScenesInfo.AddNewTrains)
            { 试炼角标.SetActive(true); }
            else
            { 试炼角标.SetActive(false); }
        }
    }
}
