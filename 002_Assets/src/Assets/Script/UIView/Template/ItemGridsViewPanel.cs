/*
 * Shows the shared item bag as a grid of icons in a scrolling table. The grid is filtered by the
 * current tab (筛选页) and by the display context (场合) that the host view sets through UpdateBag.
 * When a tab is switched on, UpdateTabItems clears the table and queues one row per item through
 * DoAddItems and 格子.AddItem. The table reports each row back to OnItemGridChanged, which builds
 * the icon, its overlays and the lookup maps. Once the table is built, OnTableBuilded runs the
 * guide arrow and the scroll position. Bag-change events only set a flag, and UpdateBefore applies
 * it on the next update. Clicks on icons go to OnViewItem, which opens detail views and then
 * raises OnItemGridSelected.
 */
namespace Assets.Script.UIView.Template
{
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Logic.Models;
    using Assets.Script.Network.Messages;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using Assets.Script.UIHlp;
    using Assets.Script.UIView;
    using Assets.Script.UIView.Chara;
    using Assets.Script.UIView.Item;
    using Assets.Script.UIView.Main;
    using Assets.Script.UIView.Popup;
    using Assets.Script.UIView.Society;
    using Scrolling;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// A fading panel. Awake sets the static instance fields, and InitView, which runs once, wires
    /// up the table, the tab and the bag events before any tab is loaded.
    /// </summary>
    public class ItemGridsViewPanel : UIViewFadePanel
    {
        public static Vector2 物品格大小 = new Vector2(80f, 80f);
        /// <summary>
        /// The tab that UpdateTabItems last loaded. It starts at max, so the first load counts as a
        /// tab change. UpdateTabItems compares each requested tab with it to decide whether to
        /// reset new-item marks and scroll to the front.
        /// </summary>
        public 背包筛选类型 筛选页 = 背包筛选类型.max;
        /// <summary>
        /// Maps each tab's numeric value to its layout position, as captured in InitView. UpdateBag
        /// reads it in two ways: by a tab's own key to restore that tab's spot, and by small keys
        /// 0, 1, 2… to move visible tabs into the leading slots. So those low keys must exist.
        /// </summary>
        private Dictionary<byte, Vector3> mToggleDefalutPos = new Dictionary<byte, Vector3>();
        /// <summary>
        /// The display context. It chooses which tabs UpdateBag shows, which items DoAddItems lets
        /// through, and how OnViewItem reacts to a click.
        /// </summary>
        public 背包显示场合 场合 = 背包显示场合.max;
        /// <summary>
        /// The scroll table. Each AddItem payload comes back through OnItemOpt to
        /// OnItemGridChanged, and a finished build fires OnTableBuilded.
        /// </summary>
        public ScrollCameraTableView 格子;
        /// <summary>
        /// Lowest row index whose equipment got an intensify mask from
        /// EquipIntensifyView.MakeItemMask. The value -1 means none, and UpdateTabItems resets it
        /// before each rebuild.
        /// </summary>
        private int mIntensifyCanUsedIndex = -1;
        /// <summary>
        /// Filled by MakeItemMask through ref. When it is set, it wins over mIntensifyCanUsedIndex
        /// as the row to scroll to.
        /// </summary>
        private int mIntensifyCanUsedSameLvIndex = -1;
        /// <summary>
        /// Set by OnRefushUI and consumed in UpdateBefore, so several bag updates in one frame
        /// cause a single rebuild.
        /// </summary>
        private bool mUpdateItemBag;
        private bool mInTaskGuide;
        /// <summary>
        /// First icon created whose item SharedItemBag.CanEquip accepts. In task-guide mode the
        /// arrow points at it, and clicking that item ends the guide.
        /// </summary>
        private IconViewDynamicItem mFirstCanEquipedItem;
        public UILabel 元宝数量;
        public UILabel 铜钱数量;
        public UIButton 去镶嵌;
        public UIButton 拍卖行;
        /// <summary>
        /// Raised in Awake and lowered in DestroyImpl.
        /// </summary>
        public static int InstCount = 0;
        public static ItemGridsViewPanel Inst = null;
        /// <summary>
        /// Position in mAllIconList of the icon that FindItem picked for a guide. OnViewItem
        /// compares it with a clicked icon's ShowIndex to spot the guided click, then resets it to
        /// -1.
        /// </summary>
        private int mLastGuideIndex = -1;
        public UIWidget 物品指引箭头;
        public UIWidget 物品选中边框;
        /// <summary>
        /// OnChangePage indexes this array by the numeric tab value, so its order must follow
        /// 背包筛选类型.
        /// </summary>
        public CharacterBagTabToggleModel[] 标签页;
        /// <summary>
        /// Indexed by the numeric tab value in OnUpdateNewItemIcon, so it needs entries 0 to 4.
        /// </summary>
        public GameObject[] 新物品图标;
        /// <summary>
        /// Row to reselect after a rebuild. OnItemGridChanged auto-clicks the icon created at this
        /// index. It is -1 in contexts other than the bag, gem-compose and attribute views.
        /// </summary>
        private int mLastSelectShowIndex;
        /// <summary>
        /// Icons of equipped items, keyed by the item's bag index.
        /// </summary>
        private Dictionary<short, IconViewItemBase> mEquipBagIcons = new Dictionary<short, IconViewItemBase>();
        /// <summary>
        /// Icons of items that are not equipped, keyed by bag index. The indexer and
        /// OnEquipSelectedIntensify read only this map.
        /// </summary>
        private Dictionary<short, IconViewItemBase> mBagItemIcons = new Dictionary<short, IconViewItemBase>();
        /// <summary>
        /// Every icon in the order the table created them. FindItem's position in this list becomes
        /// mLastGuideIndex.
        /// </summary>
        private List<IconViewDynamicItem> mAllIconList = new List<IconViewDynamicItem>();
        /// <summary>
        /// False from the start of UpdateTabItems until OnTableBuilded finishes, so it tells
        /// callers whether the icons match the current tab.
        /// </summary>
        private bool mGridLoaded;
        private UIRoot mRenderTargetUpperRoot;
        /// <summary>
        /// CheckCanFadeIn requires this to be true, so the host sets it to hold the fade-in back
        /// until the panel is ready.
        /// </summary>
        private bool mAlready;

        /// <summary>
        /// Raised by OnViewItem only while its own result is still true. The handler's return value
        /// becomes the click result.
        /// </summary>
        public event SelEventHandler OnItemGridSelected;

        private void Awake()
        {
            // Inst points at whichever instance awoke last.
            InstCount++;
            Inst = this;
        }

        /// <summary>
        /// Orders tab-position entries by ascending byte key, for example keys 3, 0, 1 sort to 0,
        /// 1, 3.
        /// </summary>
        private static int CompareToggleKey(KeyValuePair<byte, Vector3> v1, KeyValuePair<byte, Vector3> v2)
        {
            if (v1.Key < v2.Key)
            {
                return -1;
            }
            if (v2.Key < v1.Key)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Builds a second UIRoot with a clone of the main UI camera. Widgets such as the guide
        /// arrow can be parented to it so they draw over the table's scroll camera. Nothing is
        /// created, and the property stays null, unless both NGUI2DRootPanel and the table's render
        /// root exist.
        /// </summary>
        private void CreateRTUpperRoot()
        {
            if ((SingletonMBT<NGUI2DRootPanel>.Inst != null) && (this.格子.渲染UIROOT != null))
            {
                UIRoot uiRoot = SingletonMBT<NGUI2DRootPanel>.Inst.mUIRoot;
                GameObject rootObj = new GameObject("RenderTargetUpperRoot") {
                    layer = 0x1f
                };
                Transform rootTrans = rootObj.transform;
                // Placed at the render root's local position, with scaling copied from the main
                // root, so both roots lay widgets out at the same scale.
                rootTrans.localPosition = this.格子.渲染UIROOT.transform.localPosition;
                this.mRenderTargetUpperRoot = rootObj.AddComponent<UIRoot>();
                this.mRenderTargetUpperRoot.scalingStyle = uiRoot.scalingStyle;
                this.mRenderTargetUpperRoot.manualWidth = uiRoot.manualWidth;
                this.mRenderTargetUpperRoot.manualHeight = uiRoot.manualHeight;
                GameObject cameraObj = UnityEngine.Object.Instantiate(SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.gameObject) as GameObject;
                Transform cameraTrans = cameraObj.transform;
                cameraTrans.parent = rootObj.transform;
                cameraTrans.localPosition = Vector3.zero;
                cameraTrans.localScale = Vector3.one;
                cameraTrans.localRotation = SharedGlobalParams.IdentityQuat;
                UICamera uiCamera = cameraObj.GetComponent<UICamera>();
                // Adds the scroll layer's bit to the cloned camera's event mask, so it also
                // receives events for objects on that layer. The mask & 0x1f keeps the shift
                // inside the 32 layer bits.
                uiCamera.eventReceiverMask = uiCamera.eventReceiverMask | (1 << (ScrollCameraViewport.ScrollLayer & 0x1f));
                Camera camera = cameraObj.camera;
                // One depth above the scroll camera, so this camera renders after the grid and its
                // widgets appear on top.
                camera.depth = 格子.滚动相机.滚动相机.depth + 1f;
                // Turning the clone off and on again runs its disable and enable callbacks once
                // more after its settings have changed.
                cameraObj.SetActive(false);
                cameraObj.SetActive(true);
                if (GuideListDialog.Inst != null)
                {
                    GuideListDialog.Inst.OnClose();
                }
            }
        }

        /// <summary>
        /// Fades the guide arrow in at 3 alpha per second. At 60 fps each frame adds about 0.05, so
        /// it reaches full in about 20 frames. The final line clamps any overshoot to 1.
        /// </summary>
        private IEnumerator DoFadeInArraw()
        {
            float fade = 0f;
            this.物品指引箭头.alpha = fade;
            while (fade < 1f)
            {
                yield return null;
                fade += Time.deltaTime * 3f;
                this.物品指引箭头.alpha = fade;
            }
            this.物品指引箭头.alpha = 1f;
        }

        /// <summary>
        /// Waits one frame, then places the guide arrow over srcTrans as seen through cam. It
        /// parents a new panel under the upper root at that screen point, puts the arrow 60 units
        /// to its left and fades it in.
        /// </summary>
        private IEnumerator DoGuideToItemIcon(Camera cam, Transform srcTrans)
        {
            yield return null;
            GameObject arrowParent = new GameObject("ArrowParent") {
                layer = 0x1f
            };
            arrowParent.AddComponent<UIPanel>().alpha = 1f;
            Camera targetCam = null;
            // May create the upper root on first use through the RenderTargetUpperRoot getter. The
            // camera output is not used here.
            this.BindToUpperRootObj(cam, arrowParent, srcTrans, ref targetCam);
            this.物品指引箭头.transform.parent = arrowParent.transform;
            this.物品指引箭头.transform.localPosition = new Vector3(-60f, 0f, 0f);
            this.物品指引箭头.transform.localScale = Vector3.one;
            this.物品指引箭头.gameObject.SetActive(true);
            base.StartCoroutine(this.DoFadeInArraw());
        }

        /// <summary>
        /// Queues one table row per item index in itemIndexs and counts the rows in pageItemCount.
        /// Each payload is {BagType.bag, item, newItem}, with an optional fourth flag that makes
        /// OnItemGridChanged draw a red mask. Three filters apply: gem and spell tabs in the inlay
        /// view, non-equipment tabs in the intensify view, and a plain pass for everything else.
        /// </summary>
        private void DoAddItems(背包筛选类型 tab, List<short> itemIndexs, ref int pageItemCount, bool newItem)
        {
            SharedItemBag bag = AutoSingleT<SharedItemBag>.Inst;
            ItemLuaTable table = ItemLuaTable.Inst;
            // Inlay view, gem or spell tab, with an equipment put on: items are grouped by level
            // limit against that equipment's Strong.
            if (((this.场合 == 背包显示场合.装备镶嵌界面) && ((tab == 背包筛选类型.宝石) || (tab == 背包筛选类型.咒文))) && ((UISingleViewFadePanel<EquipInlayView>.Inst != null) && (UISingleViewFadePanel<EquipInlayView>.Inst.PutonEquip != null)))
            {
                int lv = UISingleViewFadePanel<EquipInlayView>.Inst.PutonEquip.Strong;
                List<short> sortedIndexs = new List<short>();
                for (int i = 0; i < itemIndexs.Count; i++)
                {
                    sortedIndexs.Add(itemIndexs[i]);
                }
                // Sorts a copy, so itemIndexs keeps its order. Key 0 means LimitLV < lv, and key 1
                // covers the rest and missing descriptions. With lv 10 and limits 5, 12, 10, the
                // item with limit 5 comes first. List.Sort is not stable, so the order inside each
                // group can change.
                sortedIndexs.Sort((short idx1, short idx2) =>
                {
                    ItemLuaTable.ValDesc limitDesc = ItemLuaTable.Inst[AutoSingleT<SharedItemBag>.Inst[idx1].id];
                    ItemLuaTable.ValDesc limitDesc2 = ItemLuaTable.Inst[AutoSingleT<SharedItemBag>.Inst[idx2].id];
                    int key1 = ((limitDesc != null) && (limitDesc.LimitLV < lv)) ? 0 : 1;
                    int key2 = ((limitDesc2 != null) && (limitDesc2.LimitLV < lv)) ? 0 : 1;
                    return key1.CompareTo(key2);
                });
                for (int j = 0; j < sortedIndexs.Count; j++)
                {
                    ItemBaseData itemData = AutoSingleT<SharedItemBag>.Inst[sortedIndexs[j]];
                    ItemLuaTable.ValDesc itemDesc = ItemLuaTable.Inst[itemData.id];
                    if (itemDesc != null)
                    {
                        // The mask flag is LimitLV > lv. An item whose limit equals lv sorts into
                        // the back group but is not masked. Items without a description are
                        // skipped.
                        this.格子.AddItem(new object[] { BagType.bag, itemData, newItem, itemDesc.LimitLV > lv });
                        pageItemCount++;
                    }
                }
            }
            else if ((this.场合 == 背包显示场合.装备强化界面) && (tab != 背包筛选类型.装备))
            {
                EquipIntensifyView intensifyView = UISingleViewFadePanel<EquipIntensifyView>.Inst;
                if (intensifyView != null)
                {
                    List<short> prefixIndexs = new List<short>();
                    for (int k = 0; k < itemIndexs.Count; k++)
                    {
                        ItemBaseData itemData = bag[itemIndexs[k]];
                        if ((itemData != null) && (itemData.ItemType == 物品类型.前后缀))
                        {
                            prefixIndexs.Add(itemIndexs[k]);
                        }
                    }
                    ItemLuaTable.ValDesc equipDesc = null;
                    if (intensifyView.PutOnEquip != null)
                    {
                        equipDesc = table[intensifyView.PutOnEquip.id];
                    }
                    for (int m = 0; m < prefixIndexs.Count; m++)
                    {
                        ItemBaseData prefixItem = bag[prefixIndexs[m]];
                        ItemLuaTable.ValDesc prefixDesc = table[prefixItem.id];
                        if (prefixDesc != null)
                        {
                            if (intensifyView.PutOnEquip != null)
                            {
                                uint prefixIndex = 0;
                                prefixDesc.GetRePrefixInfo(ref prefixIndex);
                                // With equipment put on, a prefix item is listed only if its
                                // prefix fits the equipment's EquipType and its LimitLV is at most
                                // the equipment's Strong. So the mask flag passed below is false
                                // for every item added here.
                                if (PrefixLuaTable.ContainsPart(prefixIndex, equipDesc.EquipType) && (prefixDesc.LimitLV <= intensifyView.PutOnEquip.Strong))
                                {
                                    this.格子.AddItem(new object[] { BagType.bag, prefixItem, newItem, prefixDesc.LimitLV > intensifyView.PutOnEquip.Strong });
                                    pageItemCount++;
                                }
                            }
                            else
                            {
                                // With no equipment put on, every prefix item that has a
                                // description is listed unmasked.
                                this.格子.AddItem(new object[] { BagType.bag, prefixItem, newItem, false });
                                pageItemCount++;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int n = 0; n < itemIndexs.Count; n++)
                {
                    ItemBaseData itemData = AutoSingleT<SharedItemBag>.Inst[itemIndexs[n]];
                    // In the inlay view's equipment tab, only equipment with at least one socket
                    // (SlotMaxNum > 0) is listed. Every other case lists all given items.
                    if ((this.场合 == 背包显示场合.装备镶嵌界面) && (tab == 背包筛选类型.装备))
                    {
                        EquipLuaTable.ValDesc equipDesc = EquipLuaTable.Inst[itemData.id];
                        if ((equipDesc != null) && (equipDesc.SlotMaxNum > 0))
                        {
                            this.格子.AddItem(new object[] { BagType.bag, itemData, newItem });
                            pageItemCount++;
                        }
                    }
                    else
                    {
                        this.格子.AddItem(new object[] { BagType.bag, itemData, newItem });
                        pageItemCount++;
                    }
                }
            }
        }

        public bool Already
        {
            get
            {
                return this.mAlready;
            }
            set
            {
                this.mAlready = value;
            }
        }

        /// <summary>
        /// Creates the upper root the first time it is read. It can still return null if creation
        /// was not possible.
        /// </summary>
        public UIRoot RenderTargetUpperRoot
        {
            get
            {
                if (null == this.mRenderTargetUpperRoot)
                {
                    this.CreateRTUpperRoot();
                }
                return this.mRenderTargetUpperRoot;
            }
        }

        public List<IconViewDynamicItem> AllIconList
        {
            get
            {
                return this.mAllIconList;
            }
        }

        public Dictionary<short, IconViewItemBase> EquipItemIcons
        {
            get
            {
                return this.mEquipBagIcons;
            }
        }

        public Dictionary<short, IconViewItemBase> BagItemIcons
        {
            get
            {
                return this.mBagItemIcons;
            }
        }

        /// <summary>
        /// Looks only in BagItemIcons, so indexes of equipped items return null. The cast also
        /// yields null for icons that are not IconViewDynamicItem.
        /// </summary>
        public IconViewDynamicItem this[short idx]
        {
            get
            {
                if (this.mBagItemIcons.ContainsKey(idx))
                {
                    return (this.mBagItemIcons[idx] as IconViewDynamicItem);
                }
                return null;
            }
        }

        public bool GridLoaded
        {
            get
            {
                return this.mGridLoaded;
            }
        }

        /// <summary>
        /// Runs once per panel before the first tab loads. Hooking 格子 and the tab toggles before
        /// OnChangePage matters: turning on the initial tab's toggle then fills the grid through
        /// the normal tab path.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            AutoSingleT<SharedItemBag>.Inst.OnResetNewItem();
            // Starts fully transparent so the fade-in can raise it. UpdateBefore copies this alpha
            // to the selection border and the table every update.
            base.RootPanel.alpha = 0f;
            if (this.物品指引箭头 != null)
            {
                this.物品指引箭头.gameObject.SetActive(false);
            }
            this.物品选中边框.gameObject.SetActive(false);
            this.格子.OnItemOpt += new ScrollCameraTableView.ItemOptEvent(this.OnItemGridChanged);
            this.格子.OnTableBuilded += new ScrollCameraTableView.TableEvent(this.OnTableBuilded);
            for (int i = 0; i < this.标签页.Length; i++)
            {
                // Remove then Add means that if two tabs share a key, the position of the later
                // one is kept.
                if (this.mToggleDefalutPos.ContainsKey((byte) this.标签页[i].页签))
                {
                    this.mToggleDefalutPos.Remove((byte) this.标签页[i].页签);
                }
                this.mToggleDefalutPos.Add((byte) this.标签页[i].页签, this.标签页[i].transform.localPosition);
                this.标签页[i].OnTabSelected += new CharacterBagTabToggleModel.ToggleEvent(this.OnTabChanged);
            }
            // Rebuilds the dictionary from a key-sorted copy, so its entries are inserted in
            // ascending tab order.
            List<KeyValuePair<byte, Vector3>> sortedPos = new List<KeyValuePair<byte, Vector3>>(this.mToggleDefalutPos);
            sortedPos.Sort(new Comparison<KeyValuePair<byte, Vector3>>(ItemGridsViewPanel.CompareToggleKey));
            this.mToggleDefalutPos.Clear();
            for (int j = 0; j < sortedPos.Count; j++)
            {
                this.mToggleDefalutPos.Add(sortedPos[j].Key, sortedPos[j].Value);
            }
            this.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);
            if (InSceneLogicModel.Inst != null)
            {
                // The two bag handlers are removed again in DestroyImpl.
                InSceneLogicModel.Inst.OnUpdateItemBag += new InSceneLogicModel.BagEventHandler(this.OnRefushUI);
                InSceneLogicModel.Inst.OnUpdateConsumeInfo += new InSceneLogicModel.BagEventHandler(this.OnUpdatePrices);
            }
            this.OnChangePage(this.筛选页);
            return true;
        }

        /// <summary>
        /// Fades in only after the host sets Already and the base panel agrees.
        /// </summary>
        protected override bool CheckCanFadeIn()
        {
            return (this.Already && base.CheckCanFadeIn());
        }

        /// <summary>
        /// Defers the rebuild: UpdateBefore sees the flag and calls ClearAndUpdateBag once.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            this.mUpdateItemBag = true;
            return true;
        }

        private bool OnUpdatePrices(params object[] ps)
        {
            this.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);
            return true;
        }

        /// <summary>
        /// Stores the task-guide flag that OnTableBuilded uses to choose the arrow target. Leaving
        /// guide mode hides the arrow. The attribute view is told only when this panel has an arrow
        /// widget.
        /// </summary>
        public void OnUpdateGuide(bool inTaskGuide)
        {
            this.mInTaskGuide = inTaskGuide;
            if (this.物品指引箭头 != null)
            {
                if (!inTaskGuide)
                {
                    this.物品指引箭头.gameObject.SetActive(false);
                }
                if (UISingleViewFadePanel<CharacterAttributeView>.Inst != null)
                {
                    UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateGuide(this.mInTaskGuide);
                }
            }
        }

        /// <summary>
        /// Sets each tab's new-item marker from SharedItemBag.CheckNewItem. It covers tab values
        /// from 装备 up to 4, and uses the numeric value as the marker index.
        /// </summary>
        public void OnUpdateNewItemIcon()
        {
            for (背包筛选类型 i = 背包筛选类型.装备; (int) i < 5; i++)
            {
                if (SharedItemBag.CheckNewItem(i))
                {
                    this.新物品图标[(int) i].SetActive(true);
                }
                else
                {
                    this.新物品图标[(int) i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Switches on the tab's UIToggle. The tab's own selection event then leads to OnTabChanged
        /// and a reload.
        /// </summary>
        public void OnChangePage(背包筛选类型 tab)
        {
            UIToggle toggle = this.标签页[(int) tab].GetComponent<UIToggle>();
            if (toggle != null)
            {
                toggle.value = true;
            }
        }

        /// <summary>
        /// Rebuilds the intensify masks on all non-equipped icons after equipment is put on or
        /// taken off. Every old mask is destroyed first. New masks are made only when puton is
        /// true. The table then scrolls to the same-level row if one exists, else to the lowest
        /// masked row. For example, masks at ShowIndex 7 and 3 scroll to 3.
        /// </summary>
        public void OnEquipSelectedIntensify(bool puton)
        {
            this.mIntensifyCanUsedIndex = -1;
            this.mIntensifyCanUsedSameLvIndex = -1;
            SharedItemBag bag = AutoSingleT<SharedItemBag>.Inst;
            foreach (short index in this.mBagItemIcons.Keys)
            {
                ItemBaseData itemData = bag[index];
                IconViewDynamicItem item = this.mBagItemIcons[index] as IconViewDynamicItem;
                if (item.强化蒙版 != null)
                {
                    UnityEngine.Object.Destroy(item.强化蒙版.gameObject);
                }
                if ((puton && (itemData is EquipItemData)) && EquipIntensifyView.MakeItemMask(itemData as EquipItemData, item, ref this.mIntensifyCanUsedSameLvIndex))
                {
                    if (this.mIntensifyCanUsedIndex == -1)
                    {
                        this.mIntensifyCanUsedIndex = item.ShowIndex;
                    }
                    if (this.mIntensifyCanUsedIndex > item.ShowIndex)
                    {
                        this.mIntensifyCanUsedIndex = item.ShowIndex;
                    }
                }
            }
            if (this.mIntensifyCanUsedSameLvIndex != -1)
            {
                this.格子.ResetPosWithIndex(this.mIntensifyCanUsedSameLvIndex, true);
            }
            else if (this.mIntensifyCanUsedIndex != -1)
            {
                this.格子.ResetPosWithIndex(this.mIntensifyCanUsedIndex, true);
            }
        }

        /// <summary>
        /// Replaces the bag view with the inlay view, hides the arrow and clears the current guide
        /// process.
        /// </summary>
        private void OnGoInlay()
        {
            if (UISingleViewFadePanel<CharacterBagView>.Inst != null)
            {
                UISingleViewFadePanel<CharacterBagView>.Inst.OnClose();
            }
            SharedUIViewData.LoadUIViewRes<EquipInlayView>(界面类型.装备镶嵌界面, null);
            this.物品指引箭头.gameObject.SetActive(false);
            AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
        }

        /// <summary>
        /// Builds the icon for a row when the table adds or inserts it, and ignores other
        /// operations. ps is the DoAddItems payload: bag type, item, new flag and optional mask
        /// flag. Rows with a null item are left empty.
        /// </summary>
        private void OnItemGridChanged(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            int bagType;
            ItemBaseData itemData;
            bool isNew;
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                {
                    if ((ps != null) && !(ps.Length < 2))
                    {
                        bagType = (int) ps[0];
                        itemData = ps[1] as ItemBaseData;
                        if (itemData == null)
                        {
                            return;
                        }
                        isNew = (bool) ps[2];
                        // Rows may be reused, so any icon already in the row is destroyed before
                        // the new one is added.
                        IconViewDynamicItem icon = item.GetComponentInChildren<IconViewDynamicItem>();
                        if (icon != null)
                        {
                            UnityEngine.Object.Destroy(icon.gameObject);
                        }
                        icon = SharedUIViewData.AddDynamicItemIcon(itemData, item, this.格子.TablePanel, false, 0x10, -1, false, string.Empty, string.Empty);
                        icon.NotDrawGeometry = true;
                        icon.滚动相机 = this.格子.滚动相机;
                        icon.OnItemGridClick += new IconViewDynamicItem.GridEventHandler(this.OnViewItem);
                        // The fourth payload flag adds a translucent red mask (alpha 0.3) unless
                        // the icon already has one.
                        if (((ps.Length > 3) && ((bool) ps[3])) && (null == icon.蒙版))
                        {
                            icon.蒙版 = SharedUIViewData.AddUISprite(icon.gameObject, UI图包类型.物品图标图包1, 30, this.格子.TablePanel, UIBasicSprite.Type.Sliced, 70, 70);
                            if (null != icon.蒙版)
                            {
                                icon.蒙版.color = new Color(1f, 0f, 0f, 0.3f);
                            }
                        }
                        // Keeps mIntensifyCanUsedIndex at the smallest masked row index. The first
                        // masked row sets it, and later rows replace it only if they are lower.
                        if (((itemData is EquipItemData) && EquipIntensifyView.MakeItemMask(itemData as EquipItemData, icon, ref this.mIntensifyCanUsedSameLvIndex)) && ((this.mIntensifyCanUsedIndex == -1) || (this.mIntensifyCanUsedIndex > index)))
                        {
                            this.mIntensifyCanUsedIndex = index;
                        }
                        icon.SetData((BagType) bagType, (short) index, itemData, true);
                        this.mAllIconList.Add(icon);
                        // Equipped rows get the 已装备 mark five depth steps above the icon and go
                        // into EquipItemIcons. Others go into BagItemIcons. Remove before Add lets
                        // a repeated bag index replace its old entry instead of throwing.
                        if (((BagType) bagType) == BagType.equip)
                        {
                            UISprite equipedMark = SharedUIViewData.AddUISprite(icon.gameObject, UI图包类型.D_zhuangbei, "已装备", this.格子.TablePanel, UIBasicSprite.Type.Simple, 0, 0);
                            equipedMark.depth = icon.depth + 5;
                            equipedMark.transform.localPosition = new Vector3(15f, -20f);
                            if (this.mEquipBagIcons.ContainsKey(itemData.index))
                            {
                                this.mEquipBagIcons.Remove(itemData.index);
                            }
                            this.mEquipBagIcons.Add(itemData.index, icon);
                        }
                        else
                        {
                            if (this.mBagItemIcons.ContainsKey(itemData.index))
                            {
                                this.mBagItemIcons.Remove(itemData.index);
                            }
                            this.mBagItemIcons.Add(itemData.index, icon);
                        }
                        if (isNew)
                        {
                            // The new-item badge sits eight depth steps above the icon, so it
                            // stays above the equipped mark.
                            icon.新物品 = SharedUIViewData.AddUISprite(icon.gameObject, UI图包类型.物品图标图包1, 0x24, this.格子.TablePanel, UIBasicSprite.Type.Simple, 0, 0);
                            icon.新物品.depth = icon.depth + 8;
                            icon.新物品.transform.localPosition = new Vector3(15f, -16f);
                            icon.新物品.MakePixelPerfect();
                            (icon.新物品 as UISpriteEx).NeedMakePixelPerfect = true;
                            icon.IsNewItem = true;
                        }
                        // On the equipment tab, the item put on in the inlay view gets an orange
                        // edge and becomes the row to reselect. The check just below then
                        // auto-clicks it.
                        if (this.筛选页 == 背包筛选类型.装备)
                        {
                            EquipInlayView inlayView = UISingleViewFadePanel<EquipInlayView>.Inst;
                            if ((inlayView != null) && (itemData == inlayView.PutonEquip))
                            {
                                UISprite inlayEdge = SharedUIViewData.AddUISprite(icon.gameObject, UI图包类型.D_jiugongge, "白色选中", null, UIBasicSprite.Type.Sliced, 0x5e, 0x5e);
                                inlayEdge.name = "InlayEdge";
                                inlayEdge.color = new Color(1f, 0.65f, 0f, 1f);
                                this.mLastSelectShowIndex = index;
                            }
                        }
                        // Only the first equippable item seen since this field was last null is
                        // kept.
                        if ((null == this.mFirstCanEquipedItem) && AutoSingleT<SharedItemBag>.Inst.CanEquip(itemData.index))
                        {
                            this.mFirstCanEquipedItem = icon;
                        }
                        // Marks the click as automatic before firing it, so OnViewItem can tell it
                        // from a user click.
                        if (index == this.mLastSelectShowIndex)
                        {
                            icon.AutoSelect = true;
                            icon.OnClick();
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first icon, in creation order, that fits a guide step, and records its
        /// position in mLastGuideIndex. It searches only when pag is the current tab. Equipment
        /// must match the type, have QualityValue equal to param and pass CanEquip. Gift items must
        /// match the type and subType and pass CanUsed. Any other type returns null.
        /// </summary>
        private IconViewDynamicItem FindItem(背包筛选类型 pag, 物品类型 t, int subType, int param)
        {
            if (this.筛选页 == pag)
            {
                SharedItemBag bag = AutoSingleT<SharedItemBag>.Inst;
                ItemLuaTable table = ItemLuaTable.Inst;
                switch (t)
                {
                    case 物品类型.装备:
                        for (int i = 0; i < this.mAllIconList.Count; i++)
                        {
                            ItemBaseData itemData = this.mAllIconList[i].ItemData;
                            if (itemData != null)
                            {
                                ItemLuaTable.ValDesc desc = table[itemData.id];
                                if (((desc.ItemType == t) && (desc.QualityValue == param)) && bag.CanEquip(itemData.index))
                                {
                                    this.mLastGuideIndex = i;
                                    return this.mAllIconList[i];
                                }
                            }
                        }
                        break;

                    case 物品类型.礼包:
                        for (int j = 0; j < this.mAllIconList.Count; j++)
                        {
                            ItemBaseData itemData = this.mAllIconList[j].ItemData;
                            if (itemData != null)
                            {
                                ItemLuaTable.ValDesc desc = table[itemData.id];
                                if (((desc.ItemType != t) || (desc.SubType != subType)) || !bag.CanUsed(itemData))
                                {
                                    continue;
                                }
                                this.mLastGuideIndex = j;
                                return this.mAllIconList[j];
                            }
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Puts obj under the upper root at the screen spot where cam shows srcTrans, and returns
        /// that viewport point. cam's viewport result is remapped through cam.rect into full-screen
        /// terms. For example, with rect x 0.5 and width 0.5, a viewport x of 0.4 becomes 0.4 × 0.5
        /// + 0.5 = 0.7. The depth value passes through unchanged.
        /// </summary>
        public Vector3 BindToUpperRootObj(Camera cam, GameObject obj, Transform srcTrans, ref Camera targetCam)
        {
            Transform objTrans = obj.transform;
            objTrans.parent = this.RenderTargetUpperRoot.transform;
            objTrans.localScale = Vector3.one;
            Rect rect = cam.rect;
            Vector3 viewportPos = cam.WorldToViewportPoint(srcTrans.position);
            viewportPos.x = (viewportPos.x * rect.width) + rect.x;
            viewportPos.y = (viewportPos.y * rect.height) + rect.y;
            // Outputs the upper root's camera, and ViewportToWorldPoint on it gives the world
            // position.
            targetCam = this.RenderTargetUpperRoot.GetComponentInChildren<Camera>();
            objTrans.position = targetCam.ViewportToWorldPoint(viewportPos);
            return viewportPos;
        }

        /// <summary>
        /// Runs after every table build. The first applicable guide wins: the task-guide arrow on
        /// the first equippable item, then the guide types. Then the scroll position is chosen:
        /// same-level intensify row, then intensify row, then the last selected row, unless a guide
        /// has already scrolled and clicked.
        /// </summary>
        private void OnTableBuilded(List<Transform> ch)
        {
            bool guided = false;
            if (this.物品指引箭头 != null)
            {
                if (this.mInTaskGuide && (this.mFirstCanEquipedItem != null))
                {
                    // The arrow coroutine starts only if the arrow is not already showing, so
                    // repeated builds do not stack arrow parents.
                    if (!this.物品指引箭头.gameObject.activeSelf)
                    {
                        base.StartCoroutine(this.DoGuideToItemIcon(this.格子.滚动相机.滚动相机, this.mFirstCanEquipedItem.transform));
                    }
                }
                else if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.首次穿戴紫装)
                {
                    // Searches the equipment tab for equippable equipment with QualityValue 4. It
                    // scrolls to it and clicks it, which counts as guided.
                    IconViewDynamicItem item = this.FindItem(背包筛选类型.装备, 物品类型.装备, 0, 4);
                    if (item != null)
                    {
                        this.格子.ResetPosWithIndex(this.mLastGuideIndex, false);
                        item.OnClick();
                        guided = true;
                    }
                }
                else if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.首次获得经验类消耗品)
                {
                    // Searches the consumables tab for a usable gift item with SubType 5.
                    IconViewDynamicItem item = this.FindItem(背包筛选类型.消耗品, 物品类型.礼包, 5, 0);
                    if (item != null)
                    {
                        this.格子.ResetPosWithIndex(this.mLastGuideIndex, false);
                        item.OnClick();
                        guided = true;
                    }
                }
                else if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.镶嵌指引)
                {
                    // Points the arrow at the go-inlay button, which the main UI camera shows,
                    // instead of at a grid icon.
                    base.StartCoroutine(this.DoGuideToItemIcon(SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.camera, this.去镶嵌.transform));
                }
            }
            if (this.mIntensifyCanUsedSameLvIndex != -1)
            {
                this.格子.ResetPosWithIndex(this.mIntensifyCanUsedSameLvIndex, true);
            }
            else if (this.mIntensifyCanUsedIndex != -1)
            {
                this.格子.ResetPosWithIndex(this.mIntensifyCanUsedIndex, true);
            }
            else if (!guided)
            {
                this.格子.ScrollToIndex(this.mLastSelectShowIndex, true);
            }
            // Set only after scrolling, so readers of GridLoaded see icons and their positions
            // final.
            this.mGridLoaded = true;
            if (UISingleViewFadePanel<MailView>.Inst != null)
            {
                UISingleViewFadePanel<MailView>.Inst.OnUpdateSelectItemEdge();
            }
            this.格子.滚动相机.CheckScrollbars(true);
        }

        /// <summary>
        /// Handles an icon click and returns false to stop any further handling. Bag view without a
        /// gamble shop: opens or refreshes the item detail view. Reclick of the last selected row:
        /// true only if a gem compose view is open and not updating. Auto-selected click: false.
        /// Otherwise context rules apply. In every case the selection border moves to the icon and
        /// the item's isNew flag is cleared.
        /// </summary>
        private bool OnViewItem(IconViewItemBase icon, BagType bag, ItemBaseData item)
        {
            bool result = true;
            ItemLuaTable.ValDesc itemDesc = ItemLuaTable.Inst[item.id];
            if ((this.场合 == 背包显示场合.人物背包界面) && (UISingleViewFadePanel<GambleShopView>.Inst == null))
            {
                // Static fields the item detail view reads on load. An already open view is
                // updated in place instead.
                BagItemPresentView.背包 = BagType.bag;
                BagItemPresentView.物品背包索引 = item.index;
                BagItemPresentView presentView = UISingleViewFadePanel<BagItemPresentView>.Inst;
                if (presentView != null)
                {
                    presentView.UpdateItem(item.index, BagType.bag);
                }
                else
                {
                    presentView = SharedUIViewData.LoadUIViewRes<BagItemPresentView>(界面类型.背包物品介绍界面, null);
                }
                // A click on the guided icon ends the guide. For the consumable guide, the detail
                // view's use button is pointed at before the process type is cleared.
                if (this.mLastGuideIndex == icon.ShowIndex)
                {
                    this.物品指引箭头.gameObject.SetActive(false);
                    if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.首次获得经验类消耗品)
                    {
                        presentView.OnPointToUseBtn();
                    }
                    AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
                    this.mLastGuideIndex = -1;
                }
                result = false;
            }
            else if ((this.mLastSelectShowIndex == icon.ShowIndex) && (this.场合 != 背包显示场合.人物属性界面))
            {
                GemComposeView gemView = UISingleViewFadePanel<GemComposeView>.Inst;
                if ((gemView != null) && !gemView.BagUpdating)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if (icon.AutoSelect)
            {
                result = false;
            }
            else
            {
                // These context rules run only when the earlier branches did not apply.
                switch (this.场合)
                {
                    case 背包显示场合.人物背包界面:
                        // In the bag view this is reached only while a gamble shop is open, and it
                        // shows a detail popup for the item's type.
                        if (UISingleViewFadePanel<GambleShopView>.Inst != null)
                        {
                            switch (item.ItemType)
                            {
                                case 物品类型.装备:
                                    PopupDialogView.Popup(弹框类型.装备物品详情, new object[] { 物品操作类型.装备, BagType.bag, item, false });
                                    result = false;
                                    break;

                                case 物品类型.宝石:
                                case 物品类型.咒文:
                                    PopupDialogView.Popup(弹框类型.镶嵌物品详情, new object[] { item });
                                    result = false;
                                    break;

                                case 物品类型.礼包:
                                    PopupDialogView.Popup(弹框类型.礼包物品详情, new object[] { item });
                                    result = false;
                                    break;

                                default:
                                    PopupDialogView.Popup(弹框类型.物品详情, new object[] { item });
                                    result = false;
                                    break;
                            }
                        }
                        break;

                    case 背包显示场合.人物属性界面:
                        {
                            // Looks up what is equipped in the slot for this item's EquipType. An
                            // empty slot shows a detail popup, and an occupied slot opens the
                            // comparison view.
                            EquipItemData equipedItem = AutoSingleT<SharedItemBag>.Inst[itemDesc.EquipType];
                            if (equipedItem == null)
                            {
                                bool isGuide = false;
                                if ((this.mLastGuideIndex == icon.ShowIndex) && (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.首次穿戴紫装))
                                {
                                    isGuide = true;
                                }
                                CharacterAttributeView attrView = UISingleViewFadePanel<CharacterAttributeView>.Inst;
                                // When 查看其他玩家 is set, the popup gets operation max instead of 装备.
                                if ((attrView != null) && attrView.查看其他玩家)
                                {
                                    PopupDialogView.Popup(弹框类型.装备物品详情, new object[] { 物品操作类型.max, BagType.bag, item, isGuide });
                                }
                                else
                                {
                                    PopupDialogView.Popup(弹框类型.角色装备详情, new object[] { 物品操作类型.装备, BagType.bag, item, isGuide });
                                }
                                if (icon is IconViewDynamicItem)
                                {
                                    IconViewDynamicItem dynamicIcon = icon as IconViewDynamicItem;
                                    if (dynamicIcon.IsNewItem)
                                    {
                                        AutoSingleT<SharedItemBag>.Inst.OnViewdNewItem(item.index);
                                        dynamicIcon.IsNewItem = false;
                                    }
                                }
                                result = false;
                            }
                            else
                            {
                                EquipCampDetailsView compareView = SharedUIViewData.LoadUIViewRes<EquipCampDetailsView>(界面类型.装备对比界面, null);
                                compareView.UpdateDetails(itemDesc.EquipType, BagType.bag, item.index);
                                if ((this.mLastGuideIndex == icon.ShowIndex) && (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.首次穿戴紫装))
                                {
                                    compareView.OnPointToEquipBtn();
                                }
                                if (icon is IconViewDynamicItem)
                                {
                                    IconViewDynamicItem dynamicIcon = icon as IconViewDynamicItem;
                                    if (dynamicIcon.IsNewItem)
                                    {
                                        AutoSingleT<SharedItemBag>.Inst.OnViewdNewItem(item.index);
                                        dynamicIcon.IsNewItem = false;
                                    }
                                }
                                result = false;
                            }
                            // Clicking the first equippable item ends task-guide mode and hides
                            // the arrow.
                            if ((this.mFirstCanEquipedItem != null) && (item.index == this.mFirstCanEquipedItem.ItemIndex))
                            {
                                this.OnUpdateGuide(false);
                            }
                            if (this.mLastGuideIndex == icon.ShowIndex)
                            {
                                this.物品指引箭头.gameObject.SetActive(false);
                                AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
                                this.mLastGuideIndex = -1;
                            }
                            break;
                        }
                }
            }
            // The border is turned off and on around the reparent, so it shows at the icon's
            // origin.
            this.物品选中边框.gameObject.SetActive(false);
            this.物品选中边框.transform.parent = icon.transform;
            this.物品选中边框.transform.localPosition = Vector3.zero;
            this.物品选中边框.gameObject.SetActive(true);
            // Only these contexts remember the click, so the row can be reselected after a
            // rebuild.
            if ((this.场合 == 背包显示场合.人物背包界面) || (this.场合 == 背包显示场合.宝石合成界面) || (this.场合 == 背包显示场合.人物属性界面))
            {
                this.mLastSelectShowIndex = icon.ShowIndex;
            }
            if (result && (this.OnItemGridSelected != null))
            {
                result = this.OnItemGridSelected(bag, item);
            }
            item.isNew = false;
            return result;
        }

        /// <summary>
        /// Toggles report both switching on and switching off. Only the switch-on, or a call with
        /// no sender, reloads the tab.
        /// </summary>
        private void OnTabChanged(UIToggle sender, 背包筛选类型 tab)
        {
            if ((sender == null) || sender.value)
            {
                this.UpdateTabItems(tab);
            }
        }

        /// <summary>
        /// Runs the deferred bag rebuild before other per-update work. It also copies the panel's
        /// fade alpha to the selection border and the table so they fade together.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (this.mUpdateItemBag)
            {
                this.ClearAndUpdateBag();
                this.mUpdateItemBag = false;
            }
            if (this.格子 != null)
            {
                this.物品选中边框.alpha = base.RootPanel.alpha;
                this.格子.PanelFadeSync(base.RootPanel.alpha);
            }
        }

        /// <summary>
        /// Reloads the current tab. Because the tab does not change, the new-item reset and
        /// scroll-to-front in UpdateTabItems are skipped.
        /// </summary>
        public void ClearAndUpdateBag()
        {
            this.UpdateTabItems(this.筛选页);
        }

        /// <summary>
        /// Destroys the upper root, if it was ever created, after resetting the dialogs' camera. It
        /// then removes the handlers added in InitView.
        /// </summary>
        protected override void DestroyImpl()
        {
            InstCount--;
            if (null != this.mRenderTargetUpperRoot)
            {
                PopupDialogView.ResetDialogsCamera();
                UnityEngine.Object.Destroy(this.mRenderTargetUpperRoot.gameObject);
            }
            this.mRenderTargetUpperRoot = null;
            if (InSceneLogicModel.Inst != null)
            {
                InSceneLogicModel.Inst.OnUpdateItemBag -= new InSceneLogicModel.BagEventHandler(this.OnRefushUI);
                InSceneLogicModel.Inst.OnUpdateConsumeInfo -= new InSceneLogicModel.BagEventHandler(this.OnUpdatePrices);
            }
            base.DestroyImpl();
        }

        /// <summary>
        /// Sets the display context and arranges the tabs for it, running InitView first if needed.
        /// Every case first puts each tab back at its own default spot. It then moves the tabs that
        /// context keeps into the leading slots (key 0, 1, 2…) and hides the rest. The bag view
        /// shows all tabs and both buttons, and every other context hides the buttons.
        /// </summary>
        public void UpdateBag(背包显示场合 t)
        {
            if (!base.mInited)
            {
                this.InitView();
            }
            this.场合 = t;
            if (this.场合 != 背包显示场合.人物背包界面)
            {
                // Only the bag view keeps its last selection across context changes.
                this.mLastSelectShowIndex = -1;
            }
            switch (this.场合)
            {
                case 背包显示场合.人物背包界面:
                    {
                        for (int i = 0; i < this.标签页.Length; i++)
                        {
                            this.标签页[i].transform.localPosition = this.mToggleDefalutPos[(byte) this.标签页[i].页签];
                            this.标签页[i].gameObject.SetActive(true);
                        }
                        if (this.去镶嵌 != null)
                        {
                            this.去镶嵌.gameObject.SetActive(true);
                        }
                        if (this.拍卖行 != null)
                        {
                            this.拍卖行.gameObject.SetActive(true);
                        }
                        break;
                    }
                case 背包显示场合.人物属性界面:
                case 背包显示场合.装备强化界面:
                    {
                        CharacterBagTabToggleModel equipTab = null;
                        CharacterBagTabToggleModel materialTab = null;
                        EquipIntensifyView intensifyView = UISingleViewFadePanel<EquipIntensifyView>.Inst;
                        // The material tab stays visible only while the intensify view is on its
                        // re-prefix page.
                        bool inRePrefixPage = (intensifyView != null) && intensifyView.InRePrefixPage;
                        for (int i = 0; i < this.标签页.Length; i++)
                        {
                            this.标签页[i].transform.localPosition = this.mToggleDefalutPos[(byte) this.标签页[i].页签];
                            if (this.标签页[i].页签 == 背包筛选类型.装备)
                            {
                                equipTab = this.标签页[i];
                            }
                            else if (inRePrefixPage && (this.标签页[i].页签 == 背包筛选类型.材料和任务))
                            {
                                materialTab = this.标签页[i];
                            }
                        }
                        if (equipTab != null)
                        {
                            // The equipment tab takes slot 0. ForceUpdate refreshes its toggle so
                            // the equipment tab loads.
                            equipTab.transform.localPosition = this.mToggleDefalutPos[0];
                            equipTab.gameObject.SetActive(true);
                            equipTab.Toggle.ForceUpdate(true);
                        }
                        if (materialTab != null)
                        {
                            materialTab.transform.localPosition = this.mToggleDefalutPos[1];
                            materialTab.gameObject.SetActive(true);
                        }
                        for (int i = 0; i < this.标签页.Length; i++)
                        {
                            if ((this.标签页[i] != equipTab) && (this.标签页[i] != materialTab))
                            {
                                this.标签页[i].gameObject.SetActive(false);
                            }
                        }
                        if (this.去镶嵌 != null)
                        {
                            this.去镶嵌.gameObject.SetActive(false);
                        }
                        if (this.拍卖行 != null)
                        {
                            this.拍卖行.gameObject.SetActive(false);
                        }
                        break;
                    }
                case 背包显示场合.装备镶嵌界面:
                    {
                        CharacterBagTabToggleModel equipTab = null;
                        CharacterBagTabToggleModel gemTab = null;
                        CharacterBagTabToggleModel spellTab = null;
                        for (int i = 0; i < this.标签页.Length; i++)
                        {
                            this.标签页[i].transform.localPosition = this.mToggleDefalutPos[(byte) this.标签页[i].页签];
                            if (this.标签页[i].页签 == 背包筛选类型.装备)
                            {
                                equipTab = this.标签页[i];
                            }
                            else if (this.标签页[i].页签 == 背包筛选类型.宝石)
                            {
                                gemTab = this.标签页[i];
                            }
                            else if (this.标签页[i].页签 == 背包筛选类型.咒文)
                            {
                                spellTab = this.标签页[i];
                            }
                            else
                            {
                                this.标签页[i].gameObject.SetActive(false);
                            }
                        }
                        // Inlay layout: equipment goes to slot 0, gem to 1, spell to 2, and the
                        // equipment tab is selected.
                        equipTab.transform.localPosition = this.mToggleDefalutPos[0];
                        gemTab.transform.localPosition = this.mToggleDefalutPos[1];
                        spellTab.transform.localPosition = this.mToggleDefalutPos[2];
                        equipTab.GetComponent<UIToggle>().value = true;
                        if (this.去镶嵌 != null)
                        {
                            this.去镶嵌.gameObject.SetActive(false);
                        }
                        if (this.拍卖行 != null)
                        {
                            this.拍卖行.gameObject.SetActive(false);
                        }
                        break;
                    }
                case 背包显示场合.宝石合成界面:
                    {
                        CharacterBagTabToggleModel gemTab = null;
                        for (int i = 0; i < this.标签页.Length; i++)
                        {
                            this.标签页[i].transform.localPosition = this.mToggleDefalutPos[(byte) this.标签页[i].页签];
                            if (this.标签页[i].页签 == 背包筛选类型.宝石)
                            {
                                gemTab = this.标签页[i];
                            }
                            else
                            {
                                this.标签页[i].gameObject.SetActive(false);
                            }
                        }
                        // Gem-compose layout: the gem tab alone takes slot 0 and is selected.
                        gemTab.transform.localPosition = this.mToggleDefalutPos[0];
                        gemTab.GetComponent<UIToggle>().value = true;
                        if (this.去镶嵌 != null)
                        {
                            this.去镶嵌.gameObject.SetActive(false);
                        }
                        if (this.拍卖行 != null)
                        {
                            this.拍卖行.gameObject.SetActive(false);
                        }
                        break;
                    }
                case 背包显示场合.发送邮件界面:
                {
                    // Mail layout keeps five tab kinds. They fill slots 0, 1, 2… in 标签页 order, and
                    // each toggle is switched on in turn.
                    List<CharacterBagTabToggleModel> mailTabs = new List<CharacterBagTabToggleModel>();
                    for (int i = 0; i < this.标签页.Length; i++)
                    {
                        this.标签页[i].transform.localPosition = this.mToggleDefalutPos[(byte) this.标签页[i].页签];
                        if ((((this.标签页[i].页签 == 背包筛选类型.装备) || (this.标签页[i].页签 == 背包筛选类型.宝石)) || (this.标签页[i].页签 == 背包筛选类型.咒文)) || ((this.标签页[i].页签 == 背包筛选类型.材料和任务) || (this.标签页[i].页签 == 背包筛选类型.消耗品)))
                        {
                            mailTabs.Add(this.标签页[i]);
                        }
                        else
                        {
                            this.标签页[i].gameObject.SetActive(false);
                        }
                    }
                    for (int j = 0; j < mailTabs.Count; j++)
                    {
                        mailTabs[j].transform.localPosition = this.mToggleDefalutPos[(byte) j];
                        mailTabs[j].GetComponent<UIToggle>().value = true;
                    }
                    if (this.去镶嵌 != null)
                    {
                        this.去镶嵌.gameObject.SetActive(false);
                    }
                    if (this.拍卖行 != null)
                    {
                        this.拍卖行.gameObject.SetActive(false);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the player's gold and money. A null info leaves the labels as they are.
        /// </summary>
        public void UpdatePrices(PlayerConsumeInfo conInfo)
        {
            if (conInfo != null)
            {
                this.元宝数量.text = conInfo.Gold.ToString();
                this.铜钱数量.text = conInfo.Money.ToString();
            }
        }

        /// <summary>
        /// Clears the grid and refills it for tab under the current context. Equipped items come
        /// first on the equipment tab of the intensify and inlay views. Bag items follow through
        /// DoAddItems. The selection row and 筛选页 are updated last. If no row was added, an open
        /// item detail view is closed.
        /// </summary>
        private void UpdateTabItems(背包筛选类型 tab)
        {
            if (this.筛选页 != tab)
            {
                // Reset only when actually switching tabs.
                AutoSingleT<SharedItemBag>.Inst.OnResetNewItem();
            }
            this.mGridLoaded = false;
            if ((this.场合 == 背包显示场合.人物背包界面) || (this.场合 == 背包显示场合.人物属性界面))
            {
                // In the bag and attribute views, viewing a tab clears its new marks, and every
                // new-item indicator is refreshed.
                SharedItemBag.ResetNewItem(tab);
                if (UISingleViewFadePanel<NoFightMainView>.Inst)
                {
                    UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateNewItemIcon();
                }
                if (UISingleViewFadePanel<CharacterAttributeView>.Inst)
                {
                    UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateNewItemIcon();
                }
                this.OnUpdateNewItemIcon();
            }
            SharedItemBag bag = AutoSingleT<SharedItemBag>.Inst;
            ItemLuaTable table = ItemLuaTable.Inst;
            this.物品选中边框.gameObject.SetActive(false);
            // The border is moved back under the panel before the rows are cleared, so it is not
            // left on an icon being removed.
            this.物品选中边框.transform.parent = base.transform;
            this.mEquipBagIcons.Clear();
            this.mBagItemIcons.Clear();
            this.mAllIconList.Clear();
            this.mIntensifyCanUsedIndex = -1;
            this.mIntensifyCanUsedSameLvIndex = -1;
            this.格子.ClearItem();
            int pageItemCount = 0;
            if (tab == 背包筛选类型.装备)
            {
                switch (this.场合)
                {
                    case 背包显示场合.装备强化界面:
                    case 背包显示场合.装备镶嵌界面:
                    {
                        EquipItemData[] equipItems = AutoSingleT<SharedItemBag>.Inst.EquipItems;
                        // In the inlay view only socketed equipment is listed. The intensify view
                        // lists all equipped items.
                        for (int i = 0; i < equipItems.Length; i++)
                        {
                            if (this.场合 == 背包显示场合.装备镶嵌界面)
                            {
                                EquipLuaTable.ValDesc desc = EquipLuaTable.Inst[equipItems[i].id];
                                if ((desc != null) && (desc.SlotMaxNum > 0))
                                {
                                    this.格子.AddItem(new object[] { BagType.equip, equipItems[i], false });
                                    pageItemCount++;
                                }
                            }
                            else
                            {
                                this.格子.AddItem(new object[] { BagType.equip, equipItems[i], false });
                                pageItemCount++;
                            }
                        }
                        break;
                    }
                }
            }
            switch (this.场合)
            {
                case 背包显示场合.人物背包界面:
                case 背包显示场合.人物属性界面:
                {
                    // The bag and attribute views list new items first, flagged as new, and then
                    // the tab's full list.
                    List<short> newItemIndexs = AutoSingleT<SharedItemBag>.Inst.GetNewItem(tab);
                    this.DoAddItems(tab, newItemIndexs, ref pageItemCount, true);
                    List<short> itemIndexs = AutoSingleT<SharedItemBag>.Inst[tab];
                    this.DoAddItems(tab, itemIndexs, ref pageItemCount, false);
                    break;
                }
                default:
                {
                    // Other contexts merge the new and regular lists and sort only when both are
                    // non-empty. The comparer's filterType follows the tab for the five listed
                    // tabs.
                    List<short> newItemIndexs = AutoSingleT<SharedItemBag>.Inst.GetNewItem(tab);
                    List<short> bagItemIndexs = AutoSingleT<SharedItemBag>.Inst[tab];
                    List<short> itemIndexs = new List<short>();
                    itemIndexs.AddRange(newItemIndexs.ToArray());
                    itemIndexs.AddRange(bagItemIndexs.ToArray());
                    if ((newItemIndexs.Count > 0) && (bagItemIndexs.Count > 0))
                    {
                        BagItemShowComparer comparer = new BagItemShowComparer();
                        switch (tab)
                        {
                            case 背包筛选类型.装备:
                                comparer.filterType = 背包筛选类型.装备;
                                break;

                            case 背包筛选类型.消耗品:
                                comparer.filterType = 背包筛选类型.消耗品;
                                break;

                            case 背包筛选类型.宝石:
                                comparer.filterType = 背包筛选类型.宝石;
                                break;

                            case 背包筛选类型.咒文:
                                comparer.filterType = 背包筛选类型.咒文;
                                break;

                            case 背包筛选类型.材料和任务:
                                comparer.filterType = 背包筛选类型.材料和任务;
                                break;
                        }
                        itemIndexs.Sort(comparer);
                    }
                    this.DoAddItems(tab, itemIndexs, ref pageItemCount, false);
                    break;
                }
            }
            if ((this.场合 == 背包显示场合.人物背包界面) || (this.场合 == 背包显示场合.宝石合成界面) || (this.场合 == 背包显示场合.人物属性界面))
            {
                // When a tab switch leaves a non-empty grid, row 0 becomes the selection and the
                // table scrolls to the front.
                if (!this.格子.IsEmpty && (this.筛选页 != tab))
                {
                    this.mLastSelectShowIndex = 0;
                    this.格子.ScrollFront(true);
                }
            }
            else
            {
                this.mLastSelectShowIndex = -1;
            }
            this.筛选页 = tab;
            if ((pageItemCount <= 0) && (UISingleViewFadePanel<BagItemPresentView>.Inst != null))
            {
                UISingleViewFadePanel<BagItemPresentView>.Inst.OnClose();
            }
        }

        /// <summary>
        /// Handler for OnItemGridSelected. Its return value becomes OnViewItem's result.
        /// </summary>
        public delegate bool SelEventHandler(BagType bag, ItemBaseData itemData);
    }
}
