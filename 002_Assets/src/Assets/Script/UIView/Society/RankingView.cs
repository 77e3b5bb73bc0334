/*
 * Runs the paged leaderboard screen. Choosing a tab or a paging button resets the display and sets
 * mNeedRequestPage; UpdateBefore then sends one page request. Pages are 1-based on the wire and
 * 0-based locally. OnAlreadyPage rebuilds the scroll table from the shared ranking dictionary, and
 * the table's add callback fills each row and records it in mNowPageList. Selecting a row fills
 * the details over several frames, enables the social buttons and renders the player's model into
 * a render texture. That texture is created when absent, re-parameterised otherwise, and released
 * in DestroyImpl.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Scrolling;
using UnityEngine;
using Time = UnityEngine.Time;

namespace Assets.Script.UIView.Society
{
    public class RankingView : UISingleViewFadePanel<RankingView>
    {
        public ScrollTableView 列表;
        public UIToggle 战力页签;
        public UIToggle 等级页签;
        public UIToggle 人气页签;
        public UIToggle 竞技页签;
        public UIToggle 擂台页签;
        public UIButton 前一页按钮;
        public UIButton 前十页按钮;
        public UIButton 后一页按钮;
        public UIButton 后十页按钮;
        public UILabel 页数;
        public UILabel 我的排名;
        public GameObject 未上榜;
        public UILabel 选中玩家名字等级;
        public CharacterEquipCellModel[] 装备格;
        public UILabel 选中数值标题;
        public UILabel 选中数值;
        public UISprite 红包图标;
        public UILabel 红包数量;
        public UILabel 可赞次数;
        public UIButton 放红包按钮;
        public UIButton 赞一个按钮;
        public UIButton 私聊按钮;
        public UIButton 加好友按钮;
        public UILabel 参数标题1;
        public UILabel 参数标题2;
        public UILabel 参数标题3;
        public GameObject 标题;
        public GameObject 擂台标题;
        public GameObject 单元模板;
        public GameObject 擂台单元模板;
        public UITexture 模型背景;
        public UITexture 模型展示视口;
        public RenderTargetTexture 模型渲染图;
        //  相机视口大小 视图缩放比例 模型偏移 模型缩放比例 模型旋转角度 背景图片
        public float 相机视口大小 = 1.0f;
        public float 视图缩放比例 = 1.0f;
        public Vector3 模型偏移 = Vector3.zero;
        public Vector3 模型缩放比例 = new Vector3(0.5f, 0.5f, 0.5f);
        public float 模型旋转角度 = 90.0f;
        public string 展示背景文件 = "CharacterViewBg.jpg";
        /// <summary>
        /// Seconds for the model view to fade in; DoRTFadeIn divides each frame's delta time by it.
        /// </summary>
        public float 预览视图淡入时间 = 1f;
        
        /// <summary>
        /// max means no tab has been chosen yet; set by OnChangePage and compared against each
        /// reply in OnAlreadyPage.
        /// </summary>
        private 排行榜分类 mPageType = 排行榜分类.max;
        /// <summary>
        /// Zero-based page index; requests send mNowPage + 1.
        /// </summary>
        private int mNowPage;
        /// <summary>
        /// Page count from the server; it starts at 1 so page 0 is valid before any reply.
        /// </summary>
        private int mMaxPage = 1;

        /// <summary>
        /// Index of the selected row on the current page, or -1. ResetPage clears it and
        /// OnListOvered reapplies it after the table rebuilds.
        /// </summary>
        private int mLastSelectIndex = -1;
        /// <summary>
        /// Row components in the order the table added them. OnListOvered indexes it with a row's
        /// table index, so the two orders must agree.
        /// </summary>
        private List<RankPlayerItemTemplate> mNowPageList = new List<RankPlayerItemTemplate>();
        private RankPlayerInfo mSelected;
        public RankPlayerInfo Selected
        {
            get { return mSelected; }
        }

        /// <summary>
        /// Set by tab and page changes and consumed in UpdateBefore, so several changes in one
        /// frame send a single request.
        /// </summary>
        private bool mNeedRequestPage = false;

        /// <summary>
        /// Hides both row templates so only cloned rows show. The model viewport stays enabled but
        /// transparent until a render texture is ready, and its width follows the UI camera aspect:
        /// height 400 at aspect 1.5 gives width 600. The background texture loads asynchronously
        /// into OnImageLoaded.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView()) return false;
            
            单元模板.SetActive(false);
            擂台单元模板.SetActive(false);

            模型展示视口.alpha = 0f;
            模型展示视口.enabled = true;
            模型展示视口.width = (int) (模型展示视口.height*SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.aspect);
            赞一个按钮.isEnabled = false;

            列表.OnItemOpt += OnItemOpt;
            列表.OnItemOvered += OnListOvered;

            UIResourceManager.LoadTexture(展示背景文件, OnImageLoaded);
            
            return true;
        }

        /// <summary>
        /// Load callback; returns false if the background widget no longer exists, otherwise shows
        /// the texture at full alpha.
        /// </summary>
        private bool OnImageLoaded(Texture tex)
        {
            if (null == 模型背景)
            {
                return false;
            }
            模型背景.mainTexture = tex;
            模型背景.alpha = 1f;
            模型背景.enabled = true;
            return true;
        }

        /// <summary>
        /// Toggle callback that handles only a toggle turning on. The 人气 tab maps to 历史荣誉 and the
        /// 竞技 tab to 最近荣誉. The request is deferred to UpdateBefore.
        /// </summary>
        public void OnChangePage()
        {
            if (false == UIToggle.current.value)
            {
                return;
            }

            if (UIToggle.current == 战力页签)
            {
                mPageType = 排行榜分类.战力;
            }
            else if (UIToggle.current == 等级页签)
            {
                mPageType = 排行榜分类.等级;
            }
            else if (UIToggle.current == 人气页签)
            {
                mPageType = 排行榜分类.历史荣誉;
            }
            else if (UIToggle.current == 竞技页签)
            {
                mPageType = 排行榜分类.最近荣誉;
            }
            else if (UIToggle.current == 擂台页签)
            {
                mPageType = 排行榜分类.擂台胜场;
            }
        
            // Back to the first page, with the page count reset to 1 until the reply gives the
            // real total.
            mNowPage = 0;
            mMaxPage = 1;

            ResetPage();

            mNeedRequestPage = true;
        }
        /// <summary>
        /// Clears the selection panel and disables every paging and social button;
        /// UpdatePageBtnState and DoUpdatePlayerInfo enable them again when data arrives. 擂台胜场
        /// shows its own title object, and the other boards fill the three header labels.
        /// </summary>
        private void ResetPage()
        {
            mLastSelectIndex = -1;
            选中玩家名字等级.text = string.Empty;
            选中数值标题.text = string.Empty;
            选中数值.text = string.Empty;

            红包图标.transform.parent.gameObject.SetActive(false);

            可赞次数.transform.parent.gameObject.SetActive(false);

            前一页按钮.isEnabled = false;
            前十页按钮.isEnabled = false;
            后一页按钮.isEnabled = false;
            后十页按钮.isEnabled = false;
            放红包按钮.isEnabled = false;
            赞一个按钮.isEnabled = false;
            私聊按钮.isEnabled = false;
            加好友按钮.isEnabled = false;

            switch (mPageType)
            {
                case 排行榜分类.战力:
                    擂台标题.SetActive(false);
                    标题.SetActive(true);
                    参数标题1.text = 排行榜分类.战力.ToString();
                    参数标题2.text = SharedShowStrings.等级.ToString();
                    参数标题3.text = SharedShowStrings.帮会.ToString();
                    break;
                case 排行榜分类.等级:
                    擂台标题.SetActive(false);
                    标题.SetActive(true);
                    参数标题1.text = SharedShowStrings.等级.ToString();
                    参数标题2.text = 排行榜分类.战力.ToString();
                    参数标题3.text = SharedShowStrings.帮会.ToString();
                    break;
                case 排行榜分类.最近荣誉:
                    擂台标题.SetActive(false);
                    标题.SetActive(true);
                    参数标题1.text = 排行榜分类.最近荣誉.ToString();
                    参数标题2.text = SharedShowStrings.等级.ToString();
                    参数标题3.text = SharedShowStrings.帮会.ToString();
                    break;
                case 排行榜分类.历史荣誉:
                    擂台标题.SetActive(false);
                    标题.SetActive(true);
                    参数标题1.text = 排行榜分类.历史荣誉.ToString();
                    参数标题2.text = SharedShowStrings.元宝.ToString();
                    参数标题3.text = SharedShowStrings.铜钱.ToString();
                    break;
                case 排行榜分类.擂台胜场:
                    标题.SetActive(false);
                    擂台标题.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Maps the four paging buttons to steps of -1, -10, +1 and +10 pages.
        /// </summary>
        private void OnScrollPage(GameObject go)
        {
            if (go == 前一页按钮.gameObject)
            {
                ChangePage(-1);
            }
            else if (go == 前十页按钮.gameObject)
            {
                ChangePage(-10);
            }
            else if (go == 后一页按钮.gameObject)
            {
                ChangePage(1);
            }
            else if (go == 后十页按钮.gameObject)
            {
                ChangePage(10);
            }
        }
        /// <summary>
        /// Clamps into 0..mMaxPage-1 and requests only if the page changed. At index 2 of 5 pages,
        /// +10 clamps to index 4; at the last page, +1 leaves the index unchanged and nothing is
        /// sent.
        /// </summary>
        private void ChangePage(int c)
        {
            int nowPage = mNowPage;
            mNowPage += c;
            if (mNowPage < 0)
            {
                mNowPage = 0;
            }
            if (mNowPage >= mMaxPage)
            {
                mNowPage = mMaxPage - 1;
            }
            
            if (nowPage != mNowPage)
            {
                ResetPage();

                mNeedRequestPage = true;
            }
        }
        /// <summary>
        /// Only enables buttons and relies on ResetPage having disabled them all. On the first page
        /// the forward pair is enabled when there is more than one page, on the last page the back
        /// pair, and in between all four; with one page none are enabled.
        /// </summary>
        private void UpdatePageBtnState()
        {
            if (mNowPage < 0)
            {
                mNowPage = 0;
            }
            if (mNowPage >= mMaxPage)
            {
                mNowPage = mMaxPage - 1;
            }

            if (mNowPage == 0)
            {
                if (mMaxPage > 1)
                {
                    后一页按钮.isEnabled = true;
                    后十页按钮.isEnabled = true;
                }
            }
            else if (mNowPage == mMaxPage - 1)
            {
                前一页按钮.isEnabled = true;
                前十页按钮.isEnabled = true;
            }
            else
            {
                后一页按钮.isEnabled = true;
                后十页按钮.isEnabled = true;
                前一页按钮.isEnabled = true;
                前十页按钮.isEnabled = true;
            }
        }
        /// <summary>
        /// Reply handler. A reply for another board switches the matching tab on and returns
        /// without displaying it. Otherwise the page numbers convert from 1-based, and the table is
        /// cleared and given the right template before any rows are added, so every row is built
        /// from the correct prefab.
        /// </summary>
        public void OnAlreadyPage(排行榜分类 t, int myRank, int page, int maxPage)
        {
            if (t != mPageType)
            {
                switch (t)
                {
                    case 排行榜分类.战力:
                        战力页签.value = true;
                        break;
                    case 排行榜分类.等级:
                        等级页签.value = true;
                        break;
                    case 排行榜分类.历史荣誉:
                        人气页签.value = true;
                        break;
                    case 排行榜分类.最近荣誉:
                        竞技页签.value = true;
                        break;
                    case 排行榜分类.擂台胜场:
                        擂台页签.value = true;
                        break;
                }

                return;
            }
            
            mNowPage = page - 1;
            mMaxPage = maxPage;
            mNowPageList.Clear();
            列表.ClearItem();
            列表.ClearFreeedList();
            if (mPageType == 排行榜分类.擂台胜场)
            {
                列表.单元模板 = 擂台单元模板;
            }
            else
            {
                列表.单元模板 = 单元模板;
            }
            // Keyed by rank; each add passes the rank and the info as the two parameters OnItemOpt
            // expects.
            Dictionary<int, RankPlayerInfo> dic = AutoSingleT<SharedRankingInfo>.Inst.RankList;
            foreach (int rank in dic.Keys)
            {
                列表.AddItem(rank, dic[rank]);
            }
            
            UpdatePageBtnState();
            // Displays 1-based pages: index 0 of 5 pages shows 1/5.
            页数.text = (mNowPage + 1).ToString() + "/" + mMaxPage.ToString();

            // A rank of zero or less means the local player is not on this board.
            if (myRank <= 0)
            {
                我的排名.text = string.Empty;
                我的排名.transform.parent.gameObject.SetActive(false); 
                未上榜.SetActive(true);
            }
            else
            {
                未上榜.SetActive(false);
                我的排名.transform.parent.gameObject.SetActive(true); 
                我的排名.text = myRank.ToString();
            }
        }
        /// <summary>
        /// Scroll table callback that handles only add and insert. An item that arrives without
        /// exactly the rank and info parameters is destroyed instead of filled.
        /// </summary>
        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if (ps.Length != 2)
                    {
                        UnityEngine.Object.Destroy(item);
                        return;
                    }
                    int rank = (int)ps[0];
                    RankPlayerInfo info = ps[1] as RankPlayerInfo;
                    RankPlayerItemTemplate tpl = item.GetComponent<RankPlayerItemTemplate>();
                    tpl.SetParams(index, mPageType, rank, info);
                    mNowPageList.Add(tpl);
                    break;
            }
        }
        /// <summary>
        /// Runs after the table update; if the stored selection index is still in range for this
        /// page, calls ForceUpdate(true) on that row's toggle.
        /// </summary>
        private void OnListOvered(bool changed, ref bool resetScrollPos)
        {
            if (mLastSelectIndex >= 0 && mLastSelectIndex < mNowPageList.Count)
            {
                UIToggle toggle = mNowPageList[mLastSelectIndex].GetComponent<UIToggle>();
                toggle.ForceUpdate(true);
            }
        }

        /// <summary>
        /// Row toggle callback that handles only a toggle switching on, reading the row's info and
        /// index back from its template.
        /// </summary>
        public void OnSelect()
        {
            if (false == UIToggle.current.value)
            {
                return;
            }

            RankPlayerItemTemplate tpl = UIToggle.current.GetComponent<RankPlayerItemTemplate>();
            UpdatePlayerInfo(tpl.Info);
            mLastSelectIndex = tpl.Index;
        }
        /// <summary>
        /// Stores the selected player for the chat and friend buttons. It restarts the detail
        /// coroutine so an unfinished earlier one stops, and computes the weapon inlay attributes
        /// for the model. An existing render texture is re-parameterised; otherwise a new one is
        /// created from the viewport and background sizes and gets the ready and destroyed
        /// handlers.
        /// </summary>
        private void UpdatePlayerInfo(RankPlayerInfo info)
        {
            mSelected = info;
            StopCoroutine("DoUpdatePlayerInfo");
            StartCoroutine("DoUpdatePlayerInfo", info);
            TwoData<byte, double>[] inlayAttrs = SharedPlayerInfo.GetWeaponInlayAttr(info[装备物品类型.武器]);
            if (null != 模型渲染图)
            {
                /* 职业      Job
                 * 武魂等级  Lv
                 * 相机视口  vp
                 * 模型旋转  rotationAngle
                 * 展示属性  attr
                 */
                RenderTargetManager.TextureChangeParams(模型渲染图, info.Job, info.Lv, 相机视口大小, 模型旋转角度, inlayAttrs);
            }
            else
            {
                /* 职业      Job
                 * 武魂等级  Lv
                 * 相机视口  vp
                 * 视图缩放比例 scale
                 * 模型缩放  modelScale
                 * 模型旋转  rotationAngle
                 * 视口原始宽度 vX
                 * 视口原始高度 vY
                 * 背景原始宽度 bX
                 * 背景原始高度 bY
                 * 模型偏移  mOffset
                 * 展示属性  attr
                 */
                模型渲染图 = RenderTargetManager.BeginTexture(
                    RTClientType.chara_view_model, info.Job, info.Lv, 相机视口大小, 视图缩放比例, 模型缩放比例, 模型旋转角度, 
                    (int)模型展示视口.width, (int)模型展示视口.height, (int)模型背景.width, (int)模型背景.height, 模型偏移, inlayAttrs);
                模型渲染图.OnReadyed += OnRenderTexReadyed;
                模型渲染图.OnDestroyed += OnRenderTexDestroyed;
            }
        }
        /// <summary>
        /// Assigns the rendered model while transparent, then fades it in.
        /// </summary>
        private void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            模型展示视口.alpha = 0f;
            模型展示视口.mainTexture = rt;
            StartCoroutine(DoRTFadeIn());
        }
        /// <summary>
        /// Clearing the reference makes the next selection create a new render texture.
        /// </summary>
        private void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            模型渲染图 = null;
            模型展示视口.alpha = 0f;
        }

        /// <summary>
        /// Adds delta time over the fade time each frame, then snaps to exactly 1: a 0.5 s fade at
        /// 0.02 s frames adds 0.04 per frame.
        /// </summary>
        private System.Collections.IEnumerator DoRTFadeIn()
        {
            while (模型展示视口.alpha < 1)
            {
                yield return 0;
                模型展示视口.alpha += Time.deltaTime/预览视图淡入时间;
            }
            模型展示视口.alpha = 1;
        }
        /// <summary>
        /// Fills the text at once, then waits a frame and updates one equipment cell per frame. The
        /// 等级 board shows no separate value. For the player's own entry only 放红包 is enabled; for
        /// others, friend and private chat are enabled.
        /// </summary>
        private System.Collections.IEnumerator DoUpdatePlayerInfo(RankPlayerInfo info)
        {
            选中玩家名字等级.text = string.Format("{0}\n{1}{2}", info.Name, info.Lv, SharedShowStrings.级);
            switch (mPageType)
            {
                case 排行榜分类.战力:
                    选中数值标题.text = 排行榜分类.战力 + ":";
                    选中数值.text = info.Value.ToString();
                    break;
                case 排行榜分类.等级:
                    选中数值标题.text = string.Empty;
                    选中数值.text = string.Empty;
                    break;
                case 排行榜分类.历史荣誉:
                    选中数值标题.text = 排行榜分类.历史荣誉 + ":";
                    选中数值.text = info.Value.ToString();
                    break;
                case 排行榜分类.最近荣誉:
                    选中数值标题.text = 排行榜分类.最近荣誉 + ":";
                    选中数值.text = info.Value.ToString();
                    break;
                case 排行榜分类.擂台胜场:
                    选中数值标题.text = 排行榜分类.擂台胜场 + ":";
                    选中数值.text = info.Value.ToString();
                    break;
            }

            可赞次数.transform.parent.gameObject.SetActive(true);
            if (info.ID == LocalPlayer.Inst.ActorID)
            {
                放红包按钮.isEnabled = true;
                加好友按钮.isEnabled = false;
                私聊按钮.isEnabled = false;
            }
            else
            {
                放红包按钮.isEnabled = false;
                加好友按钮.isEnabled = true;
                私聊按钮.isEnabled = true;
            }

            
            yield return 0;
            for (int i = 0; i < 装备格.Length; ++i)
            {
                装备格[i].UpdateGrid(info[装备格[i].类型]);
                yield return 0;
            }
        }

        private void OnPutGift()
        {
        }

        private void OnPraised()
        {
        }

        /// <summary>
        /// Opens the chat view with a fully transparent fade colour and starts a private chat with
        /// the selected player.
        /// </summary>
        private void OnPrivateChat()
        {
            ChatMainView view = UIHlp.SharedUIViewData.LoadUIViewRes<ChatMainView>(UIHlp.界面类型.聊天界面);
            view.淡入背景色 = new Color(0, 0, 0, 0);
            view.DoPravityChat(mSelected.ID, mSelected.Name, string.Empty);
        }
        /// <summary>
        /// Sends a friend invitation only if the selected player is not already in the 好友 list;
        /// otherwise shows an error popup naming the player.
        /// </summary>
        private void OnAddFirend()
        {
            FriendInfo friend = AutoSingleT<SharedFriendInfo>.Inst[好友类型.好友, mSelected.ID];
            if (friend == null)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_InviteFriend>.Create(mSelected.ID, mSelected.Name));
            }
            else
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.添加好友.ToString(), SharedShowStrings.玩家.ToString() + mSelected.Name + SharedShowStrings.已是你的好友.ToString());
            }
        }
        
        /// <summary>
        /// While the flag is set, sends one C2S_Msg_LockScreen page request for the current board
        /// with a 1-based page, then clears the flag.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (mNeedRequestPage)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                    C2S_Msg_LockScreen<C2S_RequestPageRanking>.Create(mPageType, mNowPage + 1));
                mNeedRequestPage = false;
            }
        }

        /// <summary>
        /// Releases the render texture through its manager and, if the resource manager still
        /// exists, the background texture loaded in InitView.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (null != 模型渲染图)
            {
                RenderTargetManager.EndTexture(模型渲染图);
            }
            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
                SingletonMBT<UIResourceManager>.Inst.RemoveTexture(展示背景文件);
            }
        }
    }
}
