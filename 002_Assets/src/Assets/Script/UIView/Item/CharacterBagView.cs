/*
 * Runs the character bag screen: a singleton fade panel that mounts an item grid on its base plate
 * and shows the used and maximum slot counts. When it closes, it also closes the item detail panel
 * and the gamble shop. A tab toggle component beside it raises an event when a bag filter tab
 * other than the shared selected tab is clicked. The optional start page must be set before
 * InitView, which applies it to the grid.
 */
namespace Assets.Script.UIView.Item
{
    using Assets.Script.Network.Messages;
    using Assets.Script.Network.TcpIP;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using Assets.Script.UIHlp;
    using Assets.Script.UIView;
    using UnityEngine;
    using Assets.Script.UIView.Template;
    using Assets.Script.UIView.Popup;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Text;

    /// <summary>
    /// Sits next to a UIToggle. Its own tab is set in 页签 and compared with the static 选中页签, which
    /// all tabs share.
    /// </summary>
    public class CharacterBagTabToggleModel :　MonoBehaviour
    {
        public delegate void ToggleEvent(UIToggle sender, 背包筛选类型 tab);

        /// <summary>
        /// Shared by every tab instance; this class only reads it.
        /// </summary>
        public static 背包筛选类型 选中页签 = 背包筛选类型.max;

        public 背包筛选类型 页签 = 背包筛选类型.max;

        private UIToggle mToggle;

        public UIToggle Toggle { get { return mToggle; } }

        public event ToggleEvent OnTabSelected;

        private void Awake()
        {
            mToggle = GetComponent<UIToggle>();
        }

        public void OnToggle()
        {
            // do nothing when they all have the same value
            if (选中页签 == 页签)
            {
                return;
            }

            if (OnTabSelected != null)
                OnTabSelected(mToggle, 页签);
        }
    }

    public class CharacterBagView : UISingleViewFadePanel<CharacterBagView>
    {
        public GameObject 底板;
        public UILabel 数量;

        private ItemGridsViewPanel mItemBag;

        /// <summary>
        /// The value max keeps the grid's default filter page.
        /// </summary>
        private 背包筛选类型 mStartPage = 背包筛选类型.max;

        public 背包筛选类型 StartPage { get { return mStartPage; } set { mStartPage = value; } }

        #region override methods

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            //地板上附加背包组件
            mItemBag = SharedUIViewData.AddItemGridPanel(底板);

            if(null != mItemBag)
            {
                if (StartPage !=背包筛选类型.max)
                {
                    mItemBag.筛选页 = StartPage;
                }
                mItemBag.transform.localPosition = Vector3.zero;
                mItemBag.UpdateBag(背包显示场合.人物背包界面);
                mItemBag.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);

                // The grid's root panel is added to 忽略淡入关联面板 only if it is not already listed, so
                // a repeated init adds no duplicate.
                if (!忽略淡入关联面板.Contains(mItemBag.RootPanel))
                {
                    忽略淡入关联面板.Add(mItemBag.RootPanel);
                }
            }

            OnRefushUI();

            return true;
        }

        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            // The first fade-in only sets the grid's Already flag; from then on, each fade-in of
            // this panel also fades the grid in.
            if (fadeIn )
            {
                if (null != mItemBag)
                {
                    if(mItemBag.Already )
                    {
                        mItemBag.FadeIn();
                    }
                    else
                        mItemBag.Already = true;

                }
            }
        }

        public override bool OnRefushUI(params object[] ps)
        {
            SharedItemBag itemMgr = AutoSingleT<SharedItemBag>.Inst;
            // For example, 12 items in a 60-slot bag show as 12/60.
            数量.text = itemMgr.BagItemCount.ToString() + "/"
                + itemMgr.BagMaxSize.ToString();

            if (null != mItemBag)
            {
                mItemBag.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);
            }
            return true;
        }

        #endregion

        public void OnUpdateNewItemIcon()
        {
            if (null != mItemBag)
            {
                mItemBag.OnUpdateNewItemIcon();
            }
        }

        public override void OnClose()
        {
            // Fades out the grid, any open item detail panel and the gamble shop before the base
            // close runs.
            if (null != mItemBag)
            {
                mItemBag.FadeOut();
            }

            BagItemPresentView bagItem = UISingleViewFadePanel<BagItemPresentView>.Inst;
            if (null != bagItem)
            {
                bagItem.FadeOut();
            }

            if (null != UISingleViewFadePanel<GambleShopView>.Inst)
            {
                UISingleViewFadePanel<GambleShopView>.Inst.FadeOut();
            }

            base.OnClose();
        }

    }
}
