/*
 * Runs an equipment screen with two tabs. One tab raises a selected equip's Lv by spending
 * required equipment copies, stacked items and money. The other slots up to two bag items (SubType
 * 0 and 1) onto the equip and asks the server to rebuild its prefix and suffix. Grid clicks go to
 * OnEquipSelected, which opens popups whose confirm callbacks change the shared selection fields
 * and start coroutines. Bag-change events reach OnRefushUI, which either flags a redraw that
 * UpdateBefore performs through DoClear and DoUpdateBag, or, while a reroll result is pending,
 * plays the scan animations. DoClear stops every coroutine, so new selection work must start after
 * it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Template;
using Assets.Script.UIHlp;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Logic.Models;
using Assets.Script.Text;


namespace Assets.Script.UIView.Item
{
    /// <summary>
    /// Singleton view; the static MakeItemMask reads this instance's requirement lists through
    /// Inst, so those lists describe whatever equip the open view has selected.
    /// </summary>
    public class EquipIntensifyView : UISingleViewFadePanel<EquipIntensifyView>
    {
        #region Unity属性
        /// <summary>
        /// Tab toggles; 洗练页签.value is what InRePrefixPage reports, and most tab branches test 强化页签
        /// first.
        /// </summary>
        public UIToggle 强化页签;
        public UIToggle 洗练页签;
        public GameObject 强化面板;
        public GameObject 洗练面板;
        public GameObject 装备图标;
        public UILabel 装备名;
        public UILabel 强化等级;
        public UILabel 前后缀名;
        public UILabel 消耗铜钱;
        public GameObject 材料面板;
        public GameObject 等级上限;
        public GameObject 消耗面板;
        public GameObject 背包面板;
        public UIButton 强化按钮;
        /// <summary>
        /// Material slot parents filled in order by UpdateNeedMaterials: one slot per required
        /// equipment copy, then one per required item id. The list needs at least that many entries
        /// for any upgrade row it is asked to show.
        /// </summary>
        public List<GameObject> 所需材料 = new List<GameObject>(8);
        /// <summary>
        /// 属性面板's width is animated by the level-up scan, and 属性裁剪面板's clip region is kept in step
        /// with it.
        /// </summary>
        public UIWidget 属性面板;
        public UIPanel 属性裁剪面板;
        public UILabel 基础属性;
        /// <summary>
        /// Strip moved to the shrinking edge of 属性面板 during the level-up scan; hidden in InitView
        /// and shown by DoUpdateEquipBaseAttrs.
        /// </summary>
        public Transform 条带效果;

        public GameObject 前缀名图标;
        public GameObject 后缀名图标;
        public GameObject 无前缀文字;
        public GameObject 无后缀文字;
        public UILabel 前缀名;
        public UILabel 后缀名;
        public UILabel 前缀属性;
        public UILabel 后缀属性;
        public UIButton 洗练按钮;
        /// <summary>
        /// Frame animations replayed over the prefix and suffix names when a reroll consumes the
        /// slotted item; OnRefushUI hides both on an ordinary redraw.
        /// </summary>
        public UIFrameSprite 前缀名动画;
        public UIFrameSprite 后缀名动画;
        /// <summary>
        /// Per-side panel, clip panel and strip for the reroll scan, mirroring 属性面板, 属性裁剪面板 and
        /// 条带效果 on the intensify tab.
        /// </summary>
        public UIWidget 前缀属性面板;
        public UIPanel 前缀属性裁剪面板;
        public Transform 前缀条带效果;
        public UIWidget 后缀属性面板;
        public UIPanel 后缀属性裁剪面板;
        public Transform 后缀条带效果;

        /// <summary>
        /// Flight speed of the cloned icon in world units per second. DoFlyingIcon divides the
        /// start-to-slot distance by it, so 250 units at 500 take 0.5 s.
        /// </summary>
        public float 图标飞行速度 = 500f;
        /// <summary>
        /// Scale change per second for the pulse at the end of a flight. At 2, the scale goes from
        /// 1 to 1.2 in about 0.1 s and back in about the same time.
        /// </summary>
        public float 图标缩放速度 = 2f;
        #endregion

        #region 私有变量
        /// <summary>
        /// Item grid created lazily by UpdateItemBag and reused afterwards; it reports clicks to
        /// OnEquipSelected.
        /// </summary>
        private ItemGridsViewPanel mItemBag;
        /// <summary>
        /// Selected equip position: a bag slot index when mSelectEquipBag is 背包, or a 装备物品类型 value
        /// when it is 身上; -1 means none.
        /// </summary>
        private int mSelectEquipIndex = -1;
        private 装备背包类型 mSelectEquipBag;
        /// <summary>
        /// True only when every required stacked item is owned in sufficient count; set by
        /// UpdateNeedMaterials and read by UpdateButtonState.
        /// </summary>
        private bool mMaterialReady;
        /// <summary>
        /// Money cost from the upgrade row for the equip's current Lv; 0 after DoClear.
        /// </summary>
        private int mNeedMoney;
        /// <summary>
        /// Set by OnRefushUI so several bag updates in one frame collapse into a single redraw in
        /// UpdateBefore.
        /// </summary>
        private bool mUpdateBag;
        /// <summary>
        /// Needs both a known bag kind and a non-negative index; DoClear sets the kind to max,
        /// which makes this false.
        /// </summary>
        private bool HasSelectEquip
        {
            get { return (mSelectEquipBag == 装备背包类型.背包 || mSelectEquipBag == 装备背包类型.身上) && mSelectEquipIndex >= 0; }
        }
        /// <summary>
        /// Set while DoUpdateBagIconFlag rebuilds the edge markers; a pass that finds it already
        /// true skips the rebuild.
        /// </summary>
        private bool mUpdateBagIconEdge;
        /// <summary>
        /// One (id, lv) entry per required equipment copy, in the same order as the material slots
        /// those copies occupy.
        /// </summary>
        private List<TwoData<int, byte>> mNeedEquips = new List<TwoData<int, byte>>();
        /// <summary>
        /// One (id, count) entry per required stacked item.
        /// </summary>
        private List<TwoData<int, byte>> mNeedMaterials = new List<TwoData<int, byte>>();
        /// <summary>
        /// Chosen equipment materials keyed by their position in mNeedEquips. Each value's value
        /// field is a bag index, which CanPutOnMaterial, OnEquipSelected and DoUpdateBagIconFlag
        /// compare against item indexes.
        /// </summary>
        private Dictionary<int, WriteInt32List> mEquipMaterials = new Dictionary<int, WriteInt32List>();
        /// <summary>
        /// Material slot last clicked or matched, or -1. OnEquipSelected uses it to choose between
        /// a replace popup and a silent slot match.
        /// </summary>
        private short mLastViewEquipMaterialIndex = -1;

        private bool mInUpdateEquipAttr;
        /// <summary>
        /// Equip whose base attributes UpdateIntensifyedItem renders; kept in a field because the
        /// scan coroutine rewrites the text midway through.
        /// </summary>
        private EquipItemData mUpdateAttrEquips;
        /// <summary>
        /// Level before the last intensify request, with 99 as a sentinel. OnIntensify stores the
        /// old Lv, and UpdateEquipBaseAttrs animates only when the equip's Lv now exceeds it
        /// (stored 5, new 6). It is reset to 99 afterwards so later redraws write text directly.
        /// </summary>
        private byte mLastEquipLv = 99;
        /// <summary>
        /// Design width of 属性面板, read in InitView before any scan shrinks it and used to restore
        /// it.
        /// </summary>
        private int mScanPanelWidth;

        //前后缀
        private int mSelectPreIndex = -1;
        /// <summary>
        /// Bag indexes of the items slotted for the prefix (mSelectPreIndex above) and suffix
        /// reroll; -1 means empty. DoClear leaves both untouched, so slotted items survive an equip
        /// change.
        /// </summary>
        private int mSelectSufIndex = -1;
        //等待重造结果
        private bool mWaitRePrefixResult;
        //标记操作完成后前后缀是否有物品
        private bool mRePrefixHasPreItem;
        /// <summary>
        /// Snapshot taken by OnRePrefix of which slots held an item when the request went out, used
        /// together with mWaitRePrefixResult. OnUpdateItemGrid treats a snapshot slot whose item
        /// has gone from the bag as consumed.
        /// </summary>
        private bool mRePrefixHasSufItem;

        /// <summary>
        /// True while the prefix or suffix scan runs. OnRefushUI returns at once, so bag events
        /// can't wipe the panels mid-animation.
        /// </summary>
        private bool mInUpdatePreAttr;
        private bool mInUpdateSufAttr;
        /// <summary>
        /// Design width of 前缀属性面板. The suffix scan also restores 后缀属性面板 to this value.
        /// </summary>
        private int mPreScanPanelWidth;
        /// <summary>
        /// Clone of a grid icon in flight toward a slot. While it is non-null, OnIntensify and
        /// OnRePrefix return early, and a second DoFlyingIcon waits.
        /// </summary>
        private GameObject mNowFlyingIcon;
        #endregion

        #region 公有变量
        /// <summary>
        /// Seconds for 属性面板 to shrink to zero width; the regrow uses the same speed.
        /// </summary>
        public float 扫描时间 = 5f;
        /// <summary>
        /// Seconds for a prefix or suffix attribute panel to shrink to zero during the reroll scan.
        /// </summary>
        public float 缀名扫描时间 = 2f;
        public bool InRePrefixPage
        {
            get { return 洗练页签.value; }
        }
        /// <summary>
        /// Resolves the selection to an equip: bag slots through the short indexer, worn slots
        /// through the 装备物品类型 indexer. Yields null when nothing is selected, or when the slot is
        /// empty or holds no equip.
        /// </summary>
        public EquipItemData PutOnEquip
        {
            get
            {
                if (!HasSelectEquip) return null;

                ItemBaseData item = null;
                if (mSelectEquipBag == 装备背包类型.背包)
                    item = SharedItemBag.Inst[(short)mSelectEquipIndex];
                else if (mSelectEquipBag == 装备背包类型.身上)
                    item = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];

                if (item == null) return null;
                return item as EquipItemData;
            }
        }
        #endregion
        /// <summary>
        /// Disables the toggle's UIToggledObjects so panel switching happens in OnChangePage.
        /// Subscribes OnRefushUI to bag updates (DestroyImpl removes it again) and records both
        /// panel widths before any animation changes them.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView()) return false;

            UIToggledObjects tobj = 洗练页签.GetComponent<UIToggledObjects>();
            if (null != tobj) tobj.enabled = false;

            if (null != InSceneLogicModel.Inst)
                InSceneLogicModel.Inst.OnUpdateItemBag += OnRefushUI;

            // These widths must be read while the panels are at design size; the scan coroutines
            // shrink them and restore from these values.
            this.mScanPanelWidth = this.属性面板.width;
            this.mPreScanPanelWidth = this.前缀属性面板.width;

            this.装备名.text = string.Empty;
            this.强化等级.text = string.Empty;
            this.前后缀名.text = string.Empty;
            this.基础属性.text = string.Empty;

            this.前缀名.text = string.Empty;
            this.后缀名.text = string.Empty;
            this.前缀属性.text = string.Empty;
            this.后缀属性.text = string.Empty;

            this.前缀属性裁剪面板.alpha = 1;
            this.前缀属性裁剪面板.widgetsAreStatic = false;
            this.后缀属性裁剪面板.alpha = 1;
            this.后缀属性裁剪面板.widgetsAreStatic = false;

            // Stays hidden until DoUpdateEquipBaseAttrs turns it on during a level-up scan.
            this.条带效果.gameObject.SetActive(false);

            UpdateItemBag();
            return true;
        }

        /// <summary>
        /// Only the fade-in edge sets the grid's Already flag; fade-out leaves it unchanged.
        /// </summary>
        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn)
            {
                if (null != this.mItemBag)
                    this.mItemBag.Already = true;
            }
        }

        /// <summary>
        /// Handles bag updates and is also called internally to request a redraw. During a prefix
        /// or suffix scan it does nothing. With a reroll result pending, it hands off to
        /// OnUpdateItemGrid, which compares slot contents against the bag. Otherwise it hides the
        /// name animations and sets mUpdateBag, so UpdateBefore redraws once. It returns true on
        /// every path.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            if (this.mInUpdatePreAttr || this.mInUpdateSufAttr)
                return true;

            if (this.mWaitRePrefixResult)
            {
                OnUpdateItemGrid();
            }
            else
            {
                this.前缀名动画.gameObject.SetActive(false);
                this.后缀名动画.gameObject.SetActive(false);
                mUpdateBag = true;
            }
            return true;
        }
        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();
            UpdateItemBag();
        }
        /// <summary>
        /// On the first call, creates the grid panel, hooks its selection event, and adds its root
        /// panel to 忽略淡入关联面板 (the Contains check prevents duplicates). Every call then reloads the
        /// grid contents for this screen.
        /// </summary>
        public void UpdateItemBag()
        {
            if (null == mItemBag)
            {
                mItemBag = SharedUIViewData.AddItemGridPanel(背包面板);
                mItemBag.OnItemGridSelected += OnEquipSelected;
                if (!忽略淡入关联面板.Contains(mItemBag.RootPanel))
                    忽略淡入关联面板.Add(mItemBag.RootPanel);
            }

            mItemBag.UpdateBag(背包显示场合.装备强化界面);
        }
        /// <summary>
        /// Tab switch handler. The early return ignores a call from a toggle that has just turned
        /// off, so each switch acts once. Each branch swaps the panels, reloads the grid and
        /// schedules a redraw.
        /// </summary>
        public void OnChangePage()
        {
            if (!UIToggle.current.value) return;

            if (强化页签.value)
            {
                洗练面板.SetActive(false);
                强化面板.SetActive(true);
                UpdateItemBag();
                OnRefushUI();
            }
            else if (洗练页签.value)
            {
                强化面板.SetActive(false);
                洗练面板.SetActive(true);
                UpdateItemBag();
                OnRefushUI();
            }
        }
        /// <summary>
        /// A flagged redraw saves the selection and mLastEquipLv, lets DoClear reset everything,
        /// restores them, then starts DoUpdateBag. The order matters: DoClear stops all coroutines
        /// and sets mLastEquipLv to 99, which would otherwise lose the pending level-up animation.
        /// During fades, the grid panel's alpha is copied from this view's panel every frame.
        /// </summary>
        protected override void UpdateBefore()
        {
            base.UpdateBefore();
            //处理界面更新
            if (mUpdateBag)
            {
                if (HasSelectEquip)
                {
                    装备背包类型 selType = mSelectEquipBag;
                    int index = mSelectEquipIndex;
                    byte lv = mLastEquipLv;
                    DoClear();
                    this.mSelectEquipBag = selType;
                    this.mSelectEquipIndex = index;
                    this.mLastEquipLv = lv;
                    StartCoroutine(DoUpdateBag());
                }
                else
                {
                    DoClear();
                }
                mUpdateBag = false;
            }
            //处理动画
            if (mFadeIn || mFadeOut)
            {
                if (null != mItemBag && null != mItemBag.RootPanel)
                {
                    mItemBag.RootPanel.alpha = RootPanel.alpha;
                }
            }
        }
        /// <summary>
        /// Waits one frame so the icons DoClear destroyed are gone before new ones are added, since
        /// Unity's Destroy takes effect at the end of the frame. It then re-reads the selected
        /// equip from the bag; if the slot no longer holds an equip, the grid's selection mark is
        /// cleared instead.
        /// </summary>
        private IEnumerator DoUpdateBag()
        {
            yield return 0;
            if (HasSelectEquip)
            {
                EquipItemData equip = null;
                BagType bag = BagType.max;
                if (mSelectEquipBag == 装备背包类型.背包)
                {
                    bag = BagType.bag;
                    equip = SharedItemBag.Inst[(short)mSelectEquipIndex] as EquipItemData;
                }
                else if (mSelectEquipBag == 装备背包类型.身上)
                {
                    bag = BagType.equip;
                    equip = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];
                }

                if (null != equip)
                {
                    yield return StartCoroutine(UpdateIntensifyItem(bag, equip, true));
                }
                else
                {
                    mItemBag.OnEquipSelectedIntensify(false);
                }
            }
        }
        /// <summary>
        /// Fills the header (name, +Lv, prefix text) and the equip icon, then the active tab's
        /// content. bag says where the equip lives and is passed on to icons; putOn is forwarded to
        /// the grid's selection mark.
        /// </summary>
        private IEnumerator UpdateIntensifyItem(BagType bag, EquipItemData equip, bool putOn)
        {
            ItemLuaTable.ValDesc metaItemData = ItemLuaTable.Inst[equip.id];
            if (null != metaItemData)
            {
                装备名.text = metaItemData.Name;
            }
            else
            {
                // Fallback name when the item table has no row for this id; the colour is set only
                // when the row exists.
                装备名.text = "??????";
            }
            if (null != metaItemData)
                装备名.color = metaItemData.QualityColor;

            // Lv 0 shows nothing; Lv 3 shows "+3".
            if (equip.Lv > 0)
            {
                强化等级.text = "+" + equip.Lv.ToString();
            }
            else
            {
                强化等级.text = string.Empty;
            }

            string prefabText = equip.PrefixTextWhite;
            this.前后缀名.text = prefabText;

            yield return 0;
            IconViewDynamicItem itemIcon = SharedUIViewData.AddDynamicItemIcon(equip, 装备图标, null, false, 16, -1, false, String.Empty, String.Empty);
            if (null != itemIcon)
            {
                // Confirming the icon's dialog runs OnGetOutEquip, which drops the selection.
                itemIcon.OnDialogClose += OnGetOutEquip;
                itemIcon.SetData(bag, equip, 物品操作类型.取下, true);
            }

            if (强化页签.value)
            {
                UpdateEquipBaseAttrs(equip);
                EquipLuaTable.ValDesc equipData = EquipLuaTable.Inst[equip.id];
                // At or above the table maximum, the cap notice replaces the material and cost
                // panels, the button is disabled, and only the edge markers are refreshed.
                if (equip.Lv >= equipData.IntensifyMaxLv)
                {
                    材料面板.SetActive(false);
                    消耗面板.SetActive(false);
                    等级上限.SetActive(true);
                    强化按钮.isEnabled = false;
                    UpdateBagIconFlag();
                }
                else
                {
                    等级上限.SetActive(false);
                    材料面板.SetActive(true);
                    消耗面板.SetActive(true);
                    // The upgrade row is keyed by id and current Lv, so it supplies the cost and
                    // requirements for the equip at its present level.
                    EquipUpgradeLuaTable.ValDesc data = EquipUpgradeLuaTable.Inst[equip.id, (byte)equip.Lv];
                    mNeedMoney = data.NeedMoney;
                    消耗铜钱.text = mNeedMoney.ToString();
                    if (LocalPlayer.Inst.ConsumeInfo.Money < mNeedMoney)
                        消耗铜钱.color = Color.red;
                    else
                        消耗铜钱.color = Color.white;
                    // Materials are built first. The coroutine then waits for the grid to finish
                    // loading before marking the selection, setting the button and drawing edges,
                    // because those steps read grid icons.
                    yield return StartCoroutine(UpdateNeedMaterials(bag, equip, data));

                    while (false == mItemBag.GridLoaded)
                        yield return 0;

                    mItemBag.OnEquipSelectedIntensify(putOn);
                    UpdateButtonState();
                    UpdateBagIconFlag();
                }
            }
            else if (洗练页签.value)
            {
                // With no slotted item, the slot is cleared through the icon coroutine, which also
                // runs UpdateButtonState, so the cost label and button still refresh.
                if (mSelectPreIndex == -1)
                {
                    StartCoroutine(OnUpdatePrePrefixIcon(null, false));
                }
                UpdateRePrefixPreAttr(equip);

                if (mSelectSufIndex == -1)
                {
                    StartCoroutine(OnUpdateSufPrefixIcon(null, false));
                }
                UpdateRePrefixSufAttr(equip);
            }
        }
        /// <summary>
        /// Writes the prefix name and attribute text. A null equip, or one with no prefix
        /// attributes, skill id or skill CD, shows the 无前缀文字 placeholder. Each attribute line gets
        /// a grey share of the prefix row's maximum roll. The two skill lines turn green when
        /// usable by the player's job or by all jobs, and red otherwise. With no prefix row, the
        /// placeholder is hidden and no text is written.
        /// </summary>
        private void UpdateRePrefixPreAttr(EquipItemData equip)
        {
            if (null == equip || (null == equip.pfAttrs && equip.PreSkillID <= 0 && equip.PreSkillCD <= 0))
            {
                this.前缀名.gameObject.SetActive(false);
                this.无前缀文字.SetActive(true);
            }
            else
            {
                this.无前缀文字.SetActive(false);

                PrefixLuaTable.ValDesc prefab = PrefixLuaTable.Inst[equip.PreID];
                if (null != prefab)
                {
                    this.前缀名.color = prefab.QualityColor;
                    this.前缀名.text = prefab.Name;
                }

                if (null != prefab)
                {
                    double percent = 0;
                    string value = string.Empty;

                    for (int cnt = 0; null != equip.pfAttrs && cnt < equip.pfAttrs.Length; cnt++)
                    {
                        属性项类型 type = (属性项类型)equip.pfAttrs[cnt].First;
                        // The denominator is the maximum roll, ceil(MaxInt × prefab[type] × 100);
                        // for example, MaxInt 10 and weight 0.05 give 50. Movement speed values
                        // are multiplied by an extra 1000 before the division.
                        percent = Mathf.CeilToInt((float)prefab.MaxInt * (float)prefab[type] * 100f);
                        if (type == 属性项类型.移动速度)
                        {
                            percent = equip.pfAttrs[cnt].Second * 1000d * 100d / percent;
                        }
                        else { percent = equip.pfAttrs[cnt].Second * 100d / percent; }

                        PropLuaTable.ValDesc prop = PropLuaTable.Inst[(int)equip.pfAttrs[cnt].First];
                        if (null != prop)
                        {
                            value += EquipRichTextView.GetPropValueText(prop.Name1, equip.pfAttrs[cnt], false, 1f);
                            // [aaaaaa]…[-] is NGUI colour markup; the printed value is truncated
                            // by the int cast, not rounded.
                            value += "[aaaaaa](" + ((int)(percent * 100d)).ToString() + "%)[-]\n";
                        }
                    }
                    string strTemp = String.Empty;
                    职业类型 jobType = 职业类型.max;
                    value += EquipRichTextView.GetSkillAddLv(equip.PreSkillID, true, ref strTemp, ref jobType);
                    // jobType starts at max and is set by the helper. 所有, or the local player's
                    // Job, selects green markup; any other job selects red.
                    if (jobType == 职业类型.所有 || jobType == (职业类型)LocalPlayer.Inst.Job)
                    {
                        value += "[00ff00]";
                        value += strTemp;
                        value += "[-]\n";
                    }
                    else
                    {
                        value += "[ff0000]";
                        value += strTemp;
                        value += "[-]\n";
                    }
                    // Both out values are reset before the CD line, so the level line's results
                    // can't carry into it.
                    strTemp = String.Empty;
                    jobType = 职业类型.max;
                    value += EquipRichTextView.GetSkillAddCD(equip.PreSkillCD, true, ref strTemp, ref jobType);
                    if (jobType == 职业类型.所有 || jobType == (职业类型)LocalPlayer.Inst.Job)
                    {
                        value += "[00ff00]";
                        value += strTemp;
                        value += "[-]\n";
                    }
                    else
                    {
                        value += "[ff0000]";
                        value += strTemp;
                        value += "[-]\n";
                    }
                    this.前缀属性.text = value;
                    this.前缀名.gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Suffix twin of UpdateRePrefixPreAttr: pbAttrs, SufID, SufSkillID and SufSkillCD go
        /// through the same percentage and job-colour formatting into 后缀名 and 后缀属性, with 无后缀文字 as
        /// the placeholder.
        /// </summary>
        private void UpdateRePrefixSufAttr(EquipItemData equip)
        {
            if (null == equip || (null == equip.pbAttrs && equip.SufSkillID <= 0 && equip.SufSkillCD <= 0))
            {
                this.后缀名.gameObject.SetActive(false);
                this.无后缀文字.SetActive(true);
            }
            else
            {
                this.无后缀文字.SetActive(false);

                PrefixLuaTable.ValDesc prefab = PrefixLuaTable.Inst[equip.SufID];
                if (null != prefab)
                {
                    this.后缀名.color = prefab.QualityColor;
                    this.后缀名.text = prefab.Name;
                }

                if (null != prefab)
                {
                    double percent = 0;
                    string value = string.Empty;

                    if (null != prefab)
                    {
                        for (int cnt = 0; null != equip.pbAttrs && cnt < equip.pbAttrs.Length; cnt++)
                        {
                            属性项类型 type = (属性项类型)equip.pbAttrs[cnt].First;
                            percent = Mathf.CeilToInt((float)prefab.MaxInt * (float)prefab[type] * 100f);
                            if (type == 属性项类型.移动速度)
                            {
                                percent = equip.pbAttrs[cnt].Second * 1000d * 100d / percent;
                            }
                            else { percent = equip.pbAttrs[cnt].Second * 100d / percent; }

                            PropLuaTable.ValDesc prop = PropLuaTable.Inst[(int)equip.pbAttrs[cnt].First];
                            if (null != prop)
                            {
                                value += EquipRichTextView.GetPropValueText(prop.Name1, equip.pbAttrs[cnt], false, 1f);
                                value += "[aaaaaa](" + ((int)(percent * 100d)).ToString() + "%)[-]\n";
                            }
                        }
                        string strTemp = String.Empty;
                        职业类型 jobType = 职业类型.max;
                        value += EquipRichTextView.GetSkillAddLv(equip.SufSkillID, true, ref strTemp, ref jobType);
                        if (jobType == 职业类型.所有 || jobType == (职业类型)LocalPlayer.Inst.Job)
                        {
                            value += "[00ff00]";
                            value += strTemp;
                            value += "[-]\n";
                        }
                        else
                        {
                            value += "[ff0000]";
                            value += strTemp;
                            value += "[-]\n";
                        }
                        strTemp = String.Empty;
                        jobType = 职业类型.max;
                        value += EquipRichTextView.GetSkillAddCD(equip.SufSkillCD, true, ref strTemp, ref jobType);
                        if (jobType == 职业类型.所有 || jobType == (职业类型)LocalPlayer.Inst.Job)
                        {
                            value += "[00ff00]";
                            value += strTemp;
                            value += "[-]\n";
                        }
                        else
                        {
                            value += "[ff0000]";
                            value += strTemp;
                            value += "[-]\n";
                        }
                        this.后缀属性.text = value;
                        this.后缀名.gameObject.SetActive(true);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the active tab's button. Intensify needs every required equipment slot filled (the
        /// entry counts match), mMaterialReady, and money of at least mNeedMoney. Reroll recomputes
        /// the cost label from the slotted items and needs a selected equip, at least one slotted
        /// item, and enough money for their total.
        /// </summary>
        private void UpdateButtonState()
        {

            if (!InRePrefixPage)
            {
                if (mNeedEquips.Count == mEquipMaterials.Count && mMaterialReady && LocalPlayer.Inst.ConsumeInfo.Money >= mNeedMoney)
                    强化按钮.isEnabled = true;
                else
                    强化按钮.isEnabled = false;
            }
            else
            {
                bool enought = LocalPlayer.Inst.ConsumeInfo.Money >= mNeedMoney;
                // A null lookup for either slot counts as an empty slot and adds no cost.
                ItemBaseData preItem = SharedItemBag.Inst[(short)mSelectPreIndex];
                ItemBaseData sufItem = SharedItemBag.Inst[(short)mSelectSufIndex];
                ItemLuaTable.ValDesc lit = null;
                int money = 0;
                uint unPrefixTime = 0;
                if (null != preItem)
                {
                    lit = ItemLuaTable.Inst[preItem.id];
                    if (null != lit)
                    {
                        // Each slotted item's reroll cost comes from its item row, and the two are
                        // summed: 1000 and 500 show 1500. unPrefixTime is shared by both calls.
                        money += lit.GetRePrefixInfo(ref unPrefixTime);
                    }
                }
                if (null != sufItem)
                {
                    lit = ItemLuaTable.Inst[sufItem.id];
                    if (null != lit)
                    {
                        money += lit.GetRePrefixInfo(ref unPrefixTime);
                    }
                }

                // Affordability is judged against this summed cost, replacing the mNeedMoney
                // comparison above.
                enought = LocalPlayer.Inst.ConsumeInfo.Money >= money;
                if (enought)
                    消耗铜钱.color = Color.white;
                else
                    消耗铜钱.color = Color.red;
                消耗铜钱.text = money.ToString();

                洗练按钮.isEnabled = HasSelectEquip && (null != preItem || null != sufItem) && enought;
            }
        }
        /// <summary>
        /// Runs the edge rebuild as a coroutine so it can wait until the grid exists.
        /// </summary>
        private void UpdateBagIconFlag()
        {
            StartCoroutine(DoUpdateBagIconFlag());
        }
        /// <summary>
        /// Rebuilds marker sprites on grid icons, finding and removing them by child name.
        /// IntensifyEdge goes on the selected equip, MaterialEdge on bag items chosen as materials
        /// (intensify tab), and SelPrefixEdge on the two slotted items (reroll tab). Apart from the
        /// initial wait there is no yield, so a pass completes within one frame.
        /// </summary>
        private IEnumerator DoUpdateBagIconFlag()
        {
            while (null == this.mItemBag)
                yield return 0;

            if (false == mUpdateBagIconEdge)
            {
                this.mUpdateBagIconEdge = true;
                Dictionary<short, IconViewItemBase> equipBagIcons = mItemBag.EquipItemIcons;
                Dictionary<short, IconViewItemBase> bagItemIcons = mItemBag.BagItemIcons;
                IconViewItemBase selectIcon = null;
                Transform selTrans = null;

                // For a worn selection, the first IntensifyEdge found among bag icons is removed.
                // The first one found among worn icons is kept only if it sits on the selected
                // icon. The bag branch below does the reverse. Each loop stops at the first edge
                // it finds.
                if (this.mSelectEquipBag == 装备背包类型.身上)
                {
                    if (equipBagIcons.ContainsKey((short)mSelectEquipIndex))
                        selectIcon = equipBagIcons[(short)mSelectEquipIndex];

                    foreach (var item in bagItemIcons.Values)
                    {
                        Transform trans = item.transform.FindChild("IntensifyEdge");
                        if (null != trans)
                        {
                            Destroy(trans.gameObject);
                            break;
                        }
                    }

                    foreach (var item in equipBagIcons.Values)
                    {
                        selTrans = item.transform.FindChild("IntensifyEdge");
                        if (null != selTrans)
                        {
                            if (selectIcon != item)
                            {
                                Destroy(selTrans.gameObject);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    if (bagItemIcons.ContainsKey((short)mSelectEquipIndex))
                        selectIcon = bagItemIcons[(short)mSelectEquipIndex];

                    foreach (var item in equipBagIcons.Values)
                    {
                        Transform trans = item.transform.FindChild("IntensifyEdge");
                        if (null != trans)
                        {
                            Destroy(trans.gameObject);
                            break;
                        }
                    }

                    foreach (var item in bagItemIcons.Values)
                    {
                        selTrans = item.transform.FindChild("IntensifyEdge");
                        if (null != selTrans)
                        {
                            if (selectIcon != item)
                            {
                                Destroy(selTrans.gameObject);
                            }
                            break;
                        }
                    }
                }

                // A new edge is added only when the scan of the selected side found none; selTrans
                // holds that scan's last result.
                if (null != selectIcon)
                {
                    if (null == selTrans)
                    {
                        UISprite edgeSp = SharedUIViewData.AddUISprite(
                            selectIcon.gameObject,
                            UI图包类型.D_jiugongge,
                            "白色选中",
                            null,
                            UIBasicSprite.Type.Sliced,
                            94,
                            94);
                        edgeSp.name = "IntensifyEdge";
                        edgeSp.color = new Color(1f, 0.65f, 0f, 1f);
                    }
                }
                //标记需要的材料位置
                if (强化页签.value)
                {
                    // Bag indexes of the chosen materials. Each match is removed from the list, so
                    // one index marks one icon.
                    List<int> matList = new List<int>();
                    foreach (var item in mEquipMaterials.Values)
                        matList.Add(item.value);

                    foreach (var icon in bagItemIcons.Values)
                    {
                        IconViewDynamicItem item = icon as IconViewDynamicItem;
                        if (null == item) continue;

                        bool isMat = false;
                        for (int cnt = 0; cnt < matList.Count; cnt++)
                        {
                            if (matList[cnt] == item.ItemIndex)
                            {
                                isMat = true;
                                matList.RemoveAt(cnt);
                                break;
                            }
                        }
                        Transform trans = item.transform.FindChild("MaterialEdge");
                        if (isMat)
                        {
                            if (null == trans)
                            {
                                UISprite edgeSp = SharedUIViewData.AddUISprite(
                                    item.gameObject,
                                    UI图包类型.D_jiugongge,
                                    "白色选中",
                                    null,
                                    UIBasicSprite.Type.Sliced,
                                    94,
                                    94);
                                edgeSp.name = "MaterialEdge";
                                edgeSp.color = new Color(1f, 0.12f, 0.12f, 1f);
                            }
                        }
                        else if (null != trans)
                        {
                            Destroy(trans.gameObject);
                        }
                    }
                }
                else if (洗练页签.value)
                {
                    IconViewItemBase preIcon = null;
                    IconViewItemBase sufIcon = null;

                    if (bagItemIcons.ContainsKey((short)mSelectPreIndex))
                        preIcon = bagItemIcons[(short)mSelectPreIndex];

                    if (bagItemIcons.ContainsKey((short)mSelectSufIndex))
                        sufIcon = bagItemIcons[(short)mSelectSufIndex];

                    // SelPrefixEdge is rebuilt from scratch on every pass: removed from every
                    // dynamic icon, then added to the pre and suf icons.
                    foreach (var icon in bagItemIcons.Values)
                    {
                        IconViewDynamicItem item = icon as IconViewDynamicItem;
                        if (null == item) continue;

                        Transform trans = item.transform.FindChild("SelPrefixEdge");
                        if (null != trans)
                        {
                            Destroy(trans.gameObject);
                        }
                        if (preIcon == item || sufIcon == item)
                        {
                            UISprite edgeSp = SharedUIViewData.AddUISprite(
                                item.gameObject,
                                UI图包类型.D_jiugongge,
                                "白色选中",
                                null,
                                UIBasicSprite.Type.Sliced,
                                94,
                                94);
                            edgeSp.name = "SelPrefixEdge";
                            edgeSp.color = new Color(1f, 0.12f, 0.12f, 1f);
                        }
                    }
                }
            }
            this.mUpdateBagIconEdge = false;
        }
        /// <summary>
        /// Restores the panel and its clip region to full width, then either animates the new
        /// attributes in or writes them at once. Clip x is half the width, so the region starts at
        /// the panel's left edge: width 420 gives x 210. The coroutines are stopped by name because
        /// they were started by name, and only those respond to the string form. mLastEquipLv
        /// returns to 99 after the check.
        /// </summary>
        private void UpdateEquipBaseAttrs(EquipItemData equip)
        {
            this.属性面板.width = this.mScanPanelWidth;
            Vector4 cr = this.属性裁剪面板.baseClipRegion;
            cr.z = this.属性面板.width;
            cr.x = cr.z * 0.5f;
            this.属性裁剪面板.baseClipRegion = cr;

            this.mUpdateAttrEquips = equip;
            StopCoroutine("DoUpdateEquipBaseAttrsStart");
            StopCoroutine("DoUpdateEquipBaseAttrs");
            if (equip.Lv > mLastEquipLv)
            {
                this.mInUpdateEquipAttr = true;
                StartCoroutine("DoUpdateEquipBaseAttrsStart");
                StartCoroutine("DoUpdateEquipBaseAttrs");
            }
            else
            {
                UpdateIntensifyedItem();
            }
            this.mLastEquipLv = 99;
        }
        /// <summary>
        /// First half of the level-up scan. It shrinks 属性面板 from its current width to 0 over 扫描时间
        /// seconds and swaps in the new attribute text while hidden. After 1 s it grows back at the
        /// same speed to 420, snaps to the stored design width, and clears mInUpdateEquipAttr,
        /// which ends DoUpdateEquipBaseAttrs. Width 420 over 5 s moves 84 units per second.
        /// </summary>
        private IEnumerator DoUpdateEquipBaseAttrsStart()
        {
            float width = this.属性面板.width;
            float speed = width / 扫描时间;
            while (width > 0)
            {
                yield return new WaitForFixedUpdate();
                width -= speed * Time.deltaTime;
                this.属性面板.width = Mathf.RoundToInt(width);
            }
            this.属性面板.width = 0;
            width = 0;

            UpdateIntensifyedItem();
            yield return new WaitForSeconds(1f);
            while (width < 420f)
            {
                yield return new WaitForFixedUpdate();
                width += speed * Time.deltaTime;
                this.属性面板.width = Mathf.RoundToInt(width);
            }
            this.属性面板.width = this.mScanPanelWidth;
            Vector4 cr = this.属性裁剪面板.baseClipRegion;
            cr.z = this.属性面板.width;
            cr.x = cr.z * 0.5f;
            this.属性裁剪面板.baseClipRegion = cr;

            this.mInUpdateEquipAttr = false;
        }
        /// <summary>
        /// Companion loop that runs while mInUpdateEquipAttr is set. Each fixed step it sizes the
        /// clip region to the current width and moves 条带效果 to x = width, so the strip tracks the
        /// moving edge.
        /// </summary>
        private IEnumerator DoUpdateEquipBaseAttrs()
        {
            while (this.mInUpdateEquipAttr)
            {
                yield return new WaitForFixedUpdate();
                Vector4 cr = this.属性裁剪面板.baseClipRegion;
                cr.z = this.属性面板.width;
                cr.x = cr.z * 0.5f;
                this.属性裁剪面板.baseClipRegion = cr;

                //范围打在这里
                Vector3 pPos = this.条带效果.localPosition;
                pPos.x = this.属性面板.width;
                this.条带效果.localPosition = pPos;
                if (!this.条带效果.gameObject.activeSelf)
                    this.条带效果.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Builds the base attribute text for mUpdateAttrEquips, scaled by IncRatio from the
        /// upgrade row at its current Lv, or by 1 when no row exists. Lines are joined with
        /// newlines, with no trailing one.
        /// </summary>
        private void UpdateIntensifyedItem()
        {
            float ratio = 1f;
            EquipUpgradeLuaTable.ValDesc meta = EquipUpgradeLuaTable.Inst[this.mUpdateAttrEquips.id, (byte)this.mUpdateAttrEquips.Lv];
            if (null != meta) ratio = (float)meta.IncRatio;
            string[] attrs = this.mUpdateAttrEquips.GetBaseInfoText(ratio);
            string strAttrs = string.Empty;
            for (int cnt = 0; cnt < attrs.Length; cnt++)
            {
                if (cnt != 0) strAttrs += "\n";
                strAttrs += attrs[cnt];
            }
            基础属性.text = strAttrs;
        }
        /// <summary>
        /// Fills material slots in order. Each NeedEquips entry (id in Bgein, lv in Middle, count
        /// in End) takes count slots and adds count copies of (id, lv) to mNeedEquips. Those slots
        /// show a placeholder icon built from the equip being upgraded, wired to OnViewMaterial.
        /// Each NeedItems entry then takes one slot with an owned/needed label. The coroutine
        /// yields a frame after most icons it adds.
        /// </summary>
        private IEnumerator UpdateNeedMaterials(BagType bag, EquipItemData equip, EquipUpgradeLuaTable.ValDesc data)
        {
            SharedItemBag itemBag = SharedItemBag.Inst;
            if (null != data)
            {
                int gridIndex = 0;
                for (int i = 0; i < data.NeedEquips.Length; i++)
                {
                    int id = data.NeedEquips[i].Bgein;
                    byte lv = data.NeedEquips[i].Middle;
                    byte count = data.NeedEquips[i].End;
                    // Example: an entry (id, lv 3, count 2) fills two consecutive slots and adds
                    // two (id, 3) requirements.
                    for (int c = 0; c < count; c++)
                    {
                        GameObject parent = this.所需材料[gridIndex];
                        IconViewItemBase icon = 所需材料[gridIndex].GetComponentInChildren<IconViewItemBase>();
                        if (null != icon)
                        {
                            Destroy(icon.gameObject);
                        }
                        IconViewDynamicItem itemIcon = SharedUIViewData.AddDynamicItemIcon(equip, parent, null, false, 16, -1, false, String.Empty, String.Empty);
                        if (null != itemIcon.绑定角标)
                            itemIcon.绑定角标.gameObject.SetActive(false);

                        itemIcon.OnItemGridClick += OnViewMaterial;
                        itemIcon.SetData(BagType.bag, this.mLastViewEquipMaterialIndex, equip, true);
                        icon = itemIcon;
                        mNeedEquips.Add(new TwoData<int, byte>(id, lv));
                        gridIndex++;
                        yield return 0;
                    }
                }

                // With no item requirements, the item side counts as ready.
                if (data.NeedItems.Length <= 0)
                {
                    mMaterialReady = true;
                }
                else
                {
                    for (int i = 0; i < data.NeedItems.Length; i++)
                    {
                        int id = data.NeedItems[i].First;
                        byte count = data.NeedItems[i].Second;
                        mNeedMaterials.Add(new TwoData<int, byte>(id, count));

                        int myCount = 0;
                        // FindItems returns the matching stacks and writes the total owned count
                        // to myCount.
                        ItemBaseData[] items = itemBag.FindItems(id, ref myCount);

                        if (null == items || items.Length <= 0)
                        {
                            // Nothing owned: a static icon with a red "0/count" label, and the
                            // item side is marked not ready.
                            IconViewStaticItem itemIcon = SharedUIViewData.AddStaticItemIcon(id, count, 所需材料[gridIndex], null, false, 17, 0, 0);
                            if (null != itemIcon)
                            {
                                string text = "0/" + count.ToString();

                                // Existing number sprites are destroyed before new ones are added,
                                // so the labels don't pile up.
                                if (null != itemIcon.数值 && itemIcon.数值.Length > 0)
                                {
                                    for (int ci = 0; ci < itemIcon.数值.Length; ci++)
                                    {
                                        Destroy(itemIcon.数值[ci].gameObject);
                                    }
                                }
                                itemIcon.数值 = SharedUIViewData.AddUISprites(
                                                                    itemIcon.gameObject,
                                                                    UI图包类型.物品图标图包1,
                                                                    text, 0,
                                                                    UIWidget.Pivot.BottomRight,
                                                                    new Vector3((float)itemIcon.底板.width * 0.5f - 5f, -(float)itemIcon.底板.height * 0.5f + 5f),
                                                                    null,
                                                                    UIBasicSprite.Type.Sliced,
                                                                    12,
                                                                    21);
                                for (int ci = 0; ci < itemIcon.数值.Length; ci++)
                                {
                                    itemIcon.数值[ci].color = Color.red;
                                }

                                itemIcon.SetData(id, 0, true);
                                yield return 0;
                            }
                            mMaterialReady = false;
                        }
                        else
                        {
                            // Something owned: the first stack's icon carries a myCount/count
                            // label, so 3 owned of 5 needed shows "3/5" in red.
                            IconViewDynamicItem itemIcon = SharedUIViewData.AddDynamicItemIcon(items[0], 所需材料[gridIndex], null, false, 16, -1, false, String.Empty, String.Empty);
                            if (null != itemIcon)
                            {
                                if (null != itemIcon.绑定角标)
                                    itemIcon.绑定角标.gameObject.SetActive(false);

                                string text = myCount.ToString() + "/" + count.ToString();

                                if (null != itemIcon.数值 && itemIcon.数值.Length > 0)
                                {
                                    for (int ci = 0; ci < itemIcon.数值.Length; ci++)
                                    {
                                        Destroy(itemIcon.数值[ci].gameObject);
                                    }
                                }
                                itemIcon.数值 = SharedUIViewData.AddUISprites(
                                                                    itemIcon.gameObject,
                                                                    UI图包类型.物品图标图包1,
                                                                    text, 0,
                                                                    UIWidget.Pivot.BottomRight,
                                                                    new Vector3((float)itemIcon.底板.width * 0.5f - 5f, -(float)itemIcon.底板.height * 0.5f + 5f),
                                                                    null,
                                                                    UIBasicSprite.Type.Sliced,
                                                                    12,
                                                                    21);
                                if (myCount >= count)
                                {
                                    for (int ci = 0; ci < itemIcon.数值.Length; ci++)
                                    {
                                        itemIcon.数值[ci].color = Color.green;
                                    }
                                    // The first item sets readiness; later items can only keep or
                                    // clear it, so the result is true only if every item has
                                    // enough. With two items, enough then short ends false; short
                                    // then enough stays false.
                                    mMaterialReady = (i == 0) || mMaterialReady;
                                }
                                else
                                {
                                    for (int ci = 0; ci < itemIcon.数值.Length; ci++)
                                    {
                                        itemIcon.数值[ci].color = Color.red;
                                    }
                                    mMaterialReady = false;
                                }
                                itemIcon.SetData(bag, items[0], true);

                                yield return 0;
                            }
                        }
                        gridIndex++;
                    }
                }
            }
        }
        private EquipItemData GetEquipMaterialData(int id, int lv)
        {
            int count = 0;
            EquipItemData[] equips = null;
            if (this.mSelectEquipBag == 装备背包类型.背包)
                equips = SharedItemBag.Inst.FindEquips(BagType.bag, id, lv, ref count, true, new int[] { mSelectEquipIndex });
            else
                equips = SharedItemBag.Inst.FindEquips(BagType.bag, id, lv, ref count, true, new int[] { });

            if (null == equips)
                return null;

            List<int> usedIndex = new List<int>();
            foreach (var index in mEquipMaterials.Keys)
            {
                usedIndex.Add(mEquipMaterials[index].value);
            }

            for (int cnt = 0; cnt < equips.Length; cnt++)
            {
                if (!usedIndex.Contains(equips[cnt].index))
                {
                    return equips[cnt];
                }
            }
            return null;
        }
        /// <summary>
        /// Click handler on material slots. It records the slot's ShowIndex. An index outside
        /// mNeedEquips returns true without a popup; otherwise the item details popup opens and
        /// false is returned.
        /// </summary>
        private bool OnViewMaterial(IconViewItemBase icon, BagType bag, ItemBaseData itemData)
        {
            mLastViewEquipMaterialIndex = icon.ShowIndex;
            if (this.mLastViewEquipMaterialIndex < 0 || this.mLastViewEquipMaterialIndex >= mNeedEquips.Count)
                return true;

            PopupDialogView.Popup(弹框类型.物品详情, BagType.max, itemData);
            return false;
        }
        /// <summary>
        /// Returns the first unfilled requirement slot whose id and lv match the equip, or -1. With
        /// requirements [(A,3),(A,3)] and slot 0 filled, an A at Lv 3 gets 1.
        /// </summary>
        private short CanPutOnMaterial(EquipItemData equip)
        {
            if (mNeedEquips.Count > 0)
            {
                for (int cnt = 0; cnt < mNeedEquips.Count; cnt++)
                {
                    TwoData<int, byte> tb = mNeedEquips[cnt];
                    if (!mEquipMaterials.ContainsKey(cnt) &&
                        tb.First == equip.id && tb.Second == equip.Lv)
                    {
                        return (short)cnt;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Grid click router; every path returns false. Prefix/suffix items open a remove popup if
        /// already slotted. Otherwise, given a selected equip whose Strong meets the item's
        /// LimitLV, they open a popup that replaces the filled slot of the same SubType or fills an
        /// empty one. Equip items open remove, replace or select popups depending on whether they
        /// are the current selection and whether a selection exists. On the intensify tab, it also
        /// matters whether they are a chosen material or fit an open requirement.
        /// </summary>
        private bool OnEquipSelected(BagType bag, ItemBaseData itemData)
        {
            if (itemData.ItemType == 物品类型.前后缀)
            {
                if (mSelectPreIndex == itemData.index || mSelectSufIndex == itemData.index)
                {
                    // The popup's remove button is relabelled with the 取下缀名 text.
                    ItemDetailsPopupDialog dlg = PopupDialogView.Popup(弹框类型.物品详情, new PopupDialogView.ButtonEventHandler(OnGetOutPrefix), 物品操作类型.取下, itemData) as ItemDetailsPopupDialog;
                    UILabel lbl = dlg.取下按钮.GetComponent<UILabel>();
                    lbl.text = SharedShowStrings.取下缀名.ToString();
                }
                else
                {
                    EquipItemData equip = null;
                    if (this.mSelectEquipBag == 装备背包类型.背包)
                    {
                        equip = SharedItemBag.Inst[(short)mSelectEquipIndex] as EquipItemData;
                    }
                    else
                    {
                        // Any kind other than 背包, including max after DoClear, is read through the
                        // worn-slot indexer.
                        equip = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];
                    }
                    if (null == equip)
                    {
                        PopupDialogView.Popup(弹框类型.物品详情, 物品操作类型.max, itemData);
                        return false;
                    }

                    ItemLuaTable.ValDesc item = ItemLuaTable.Inst[itemData.id];
                    // A missing item row, or a LimitLV above the equip's Strong, falls back to a
                    // details popup with no action.
                    if (null == item || item.LimitLV > equip.Strong)
                    {
                        PopupDialogView.Popup(弹框类型.物品详情, 物品操作类型.max, itemData);
                        return false;
                    }

                    ItemBaseData preItem = SharedItemBag.Inst[(short)mSelectPreIndex];
                    ItemBaseData sufItem = SharedItemBag.Inst[(short)mSelectSufIndex];

                    // SubType 0 targets the prefix slot and 1 the suffix slot. A filled slot of
                    // the matching type is offered as a replacement; otherwise the item is offered
                    // as a new selection.
                    if (null != preItem && item.SubType == 0)
                    {
                        ItemDetailsPopupDialog dlg = PopupDialogView.Popup(弹框类型.物品详情, new PopupDialogView.ButtonEventHandler(OnReplacePrefix), 物品操作类型.领取, itemData) as ItemDetailsPopupDialog;
                        UILabel lbl = dlg.领取按钮.GetComponent<UILabel>();
                        lbl.text = SharedShowStrings.替换前缀.ToString();
                    }
                    else if (null != sufItem && item.SubType == 1)
                    {
                        ItemDetailsPopupDialog dlg = PopupDialogView.Popup(弹框类型.物品详情, new PopupDialogView.ButtonEventHandler(OnReplacePrefix), 物品操作类型.领取, itemData) as ItemDetailsPopupDialog;
                        UILabel lbl = dlg.领取按钮.GetComponent<UILabel>();
                        lbl.text = SharedShowStrings.替换后缀.ToString();
                    }
                    else
                    {
                        ItemDetailsPopupDialog dlg = PopupDialogView.Popup(弹框类型.物品详情, new PopupDialogView.ButtonEventHandler(OnPutOnPrefix), 物品操作类型.领取, itemData) as ItemDetailsPopupDialog;
                        UILabel lbl = dlg.领取按钮.GetComponent<UILabel>();
                        lbl.text = SharedShowStrings.选中缀名.ToString();
                    }
                }
                return false;
            }
            else if (itemData.ItemType == 物品类型.装备)
            {
                // On the intensify tab, checks whether the clicked item is already a chosen
                // material and remembers its slot.
                if (false == InRePrefixPage)
                {
                    mLastViewEquipMaterialIndex = -1;
                    foreach (var index in mEquipMaterials.Keys)
                    {
                        if (mEquipMaterials[index].value == itemData.index)
                        {
                            mLastViewEquipMaterialIndex = (short)index;
                            break;
                        }
                    }
                }
                //自身已选中
                if (mSelectEquipIndex == itemData.index)
                {
                    // Indexes of bag and worn slots can coincide, so the bag kind must match as
                    // well.
                    if ((mSelectEquipBag == 装备背包类型.背包 && bag == BagType.bag) ||
                        (mSelectEquipBag == 装备背包类型.身上 && bag == BagType.equip))
                    {
                        if (!InRePrefixPage)
                        {
                            PopupDialogView.Popup(弹框类型.强化装备材料, new PopupDialogView.ButtonEventHandler(OnGetOutEquip), 物品操作类型.取下, bag, itemData);
                        }
                        else
                        {
                            PopupDialogView.Popup(弹框类型.装备物品详情, new PopupDialogView.ButtonEventHandler(OnGetOutEquip), 物品操作类型.取下, bag, itemData, false);
                        }
                        return false;
                    }
                }
                //上面有选中在替换
                if (mSelectEquipBag == 装备背包类型.背包 || mSelectEquipBag == 装备背包类型.身上)
                {
                    if (mSelectEquipIndex >= 0)
                    {
                        // With an equip selected, clicking a bag item on the intensify tab works
                        // as follows. A chosen material opens the replace popup. An item that
                        // matches an open requirement only records that slot, with no popup.
                        if (bag == BagType.bag && !InRePrefixPage)
                        {
                            //替换的是已经选中的材料
                            if (mLastViewEquipMaterialIndex != -1)
                            {
                                PopupDialogView.Popup(弹框类型.强化装备材料, new PopupDialogView.ButtonEventHandler(OnReplaceEquip), 物品操作类型.替换, 强化材料操作类型.分解, bag, itemData);
                                return false;
                            }

                            mLastViewEquipMaterialIndex = CanPutOnMaterial(itemData as EquipItemData);
                            if (mLastViewEquipMaterialIndex != -1)
                                return false;
                        }
                        if (!InRePrefixPage)
                        {
                            PopupDialogView.Popup(弹框类型.强化装备材料, new PopupDialogView.ButtonEventHandler(OnReplaceEquip), 物品操作类型.替换, 强化材料操作类型.分解, bag, itemData);
                        }
                        else
                        {
                            PopupDialogView.Popup(弹框类型.装备物品详情, new PopupDialogView.ButtonEventHandler(OnReplaceEquip), 物品操作类型.替换, bag, itemData, false);
                        }
                        return false;
                    }
                }

                // With no selection, bag clicks on the intensify tab that match a chosen material
                // or an open slot end quietly; anything else is offered for selection below.
                if (bag == BagType.bag && !InRePrefixPage)
                {
                    //替换的是已经选中的材料
                    if (mLastViewEquipMaterialIndex != -1)
                        return false;

                    mLastViewEquipMaterialIndex = CanPutOnMaterial(itemData as EquipItemData);
                    if (mLastViewEquipMaterialIndex != -1)
                        return false;
                }

                if (!InRePrefixPage)
                {
                    PopupDialogView.Popup(弹框类型.强化装备材料, new PopupDialogView.ButtonEventHandler(OnPutOnEquip), 物品操作类型.选中, 强化材料操作类型.分解, bag, itemData);
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.装备物品详情, new PopupDialogView.ButtonEventHandler(OnPutOnEquip), 物品操作类型.选中, bag, itemData, false);
                }
            }
            return false;
        }
        /// <summary>
        /// Confirm handler that makes the clicked item the selected equip, running DoClear first so
        /// earlier coroutines and materials are dropped. The argument layout depends on the tab.
        /// Intensify passes (bag, isResolve, item), and a resolve request on a bag item goes to
        /// BagItemPresentView.OnResolveItem instead. Reroll passes (bag, item) and afterwards
        /// switches the grid to 材料和任务. Returns true for every button.
        /// </summary>
        private bool OnPutOnEquip(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                DoClear();
                BagType bag = BagType.max;
                ItemBaseData equipData = null;
                bool extractBigbag = false;
                if (!InRePrefixPage)
                {
                    bag = (BagType)ps[0];
                    bool isResolve = (bool)ps[1];
                    equipData = ps[2] as ItemBaseData;

                    if (isResolve && bag == BagType.bag)
                    {
                        BagItemPresentView.OnResolveItem(equipData.index);
                        return true;
                    }
                }
                else
                {
                    bag = (BagType)ps[0];
                    equipData = ps[1] as ItemBaseData;
                    extractBigbag = true;
                }

                EquipItemData equip = null;
                ItemLuaTable.ValDesc lit = ItemLuaTable.Inst[equipData.id];
                switch (bag)
                {
                    case BagType.bag:
                        equip = equipData as EquipItemData;
                        this.mSelectEquipBag = 装备背包类型.背包;
                        break;
                    case BagType.equip:
                        // For worn equipment, the piece is looked up by the item row's EquipType
                        // slot instead of being taken from the clicked data.
                        equip = SharedItemBag.Inst[(装备物品类型)lit.EquipType];
                        this.mSelectEquipBag = 装备背包类型.身上;
                        break;
                }
                this.mSelectEquipIndex = equip.index;

                if (null != equip)
                {
                    StartCoroutine(UpdateIntensifyItem(bag, equip, true));
                }

                if (extractBigbag)
                {
                    mItemBag.OnChangePage(背包筛选类型.材料和任务);
                }
            }
            return true;
        }
        /// <summary>
        /// On the intensify tab, a resolve request resolves a bag item and otherwise does nothing,
        /// while any other confirm becomes a new selection with the same arguments. On the reroll
        /// tab, a confirm goes straight to OnPutOnEquip.
        /// </summary>
        private bool OnReplaceEquip(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                if (!InRePrefixPage)
                {
                    bool isResolve = (bool)ps[1];
                    if (isResolve)
                    {
                        BagType bag = (BagType)ps[0];
                        if (bag == BagType.bag)
                        {
                            ItemBaseData equipData = ps[2] as ItemBaseData;
                            BagItemPresentView.OnResolveItem(equipData.index);
                        }
                    }
                    else
                    {
                        OnPutOnEquip(t, ps);
                    }
                }
                else
                {
                    OnPutOnEquip(t, ps);
                }
            }
            return true;
        }
        /// <summary>
        /// Confirm drops the selection and the grid mark. On the reroll tab, passing null returns
        /// the prefix and suffix panels to their placeholders.
        /// </summary>
        private bool OnGetOutEquip(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                DoClear();
                mItemBag.OnEquipSelectedIntensify(false);
                if (InRePrefixPage)
                {
                    UpdateRePrefixPreAttr(null);
                    UpdateRePrefixSufAttr(null);
                }
            }
            return true;
        }
        /// <summary>
        /// Slots the confirmed item by its row's SubType (0 prefix, 1 suffix), overwriting whatever
        /// index was there. The slot icon appears after the flying animation, and the edge markers
        /// are rebuilt. Other SubTypes change no slot.
        /// </summary>
        private bool OnPutOnPrefix(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                ItemBaseData item = ps[0] as ItemBaseData;
                if (null != item)
                {
                    ItemLuaTable.ValDesc itemData = ItemLuaTable.Inst[item.id];
                    if (null != itemData)
                    {
                        if (itemData.SubType == 0)
                        {
                            mSelectPreIndex = item.index;
                            StartCoroutine(OnUpdatePrePrefixIcon(item, true));
                        }
                        else if (itemData.SubType == 1)
                        {
                            mSelectSufIndex = item.index;
                            StartCoroutine(OnUpdateSufPrefixIcon(item, true));
                        }
                        UpdateBagIconFlag();
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Replacement needs no extra step, because setting the index overwrites the old slot.
        /// </summary>
        private bool OnReplacePrefix(弹框按钮 t, params object[] ps)
        {
            return OnPutOnPrefix(t, ps);
        }
        /// <summary>
        /// Empties the slot that matches the item's SubType and clears its icon.
        /// </summary>
        private bool OnGetOutPrefix(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                ItemBaseData item = ps[0] as ItemBaseData;
                if (null != item)
                {
                    ItemLuaTable.ValDesc itemData = ItemLuaTable.Inst[item.id];
                    if (null != itemData)
                    {
                        if (itemData.SubType == 0)
                        {
                            mSelectPreIndex = -1;
                            StartCoroutine(OnUpdatePrePrefixIcon(null, false));
                        }
                        else if (itemData.SubType == 1)
                        {
                            mSelectSufIndex = -1;
                            StartCoroutine(OnUpdateSufPrefixIcon(null, false));
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Redraws the prefix slot. When put is true it first waits for the icon flight. It then
        /// destroys the old slot icons and adds one for itemData (null leaves the slot empty) whose
        /// click offers removal. Finally it refreshes the button and cost.
        /// </summary>
        private IEnumerator OnUpdatePrePrefixIcon(ItemBaseData itemData, bool put)
        {
            if (put)
                yield return StartCoroutine(DoFlyingIcon(itemData, 前缀名图标));

            IconViewItemBase[] icons = 前缀名图标.GetComponentsInChildren<IconViewItemBase>();
            for (int cnt = 0; cnt < icons.Length; cnt++)
                Destroy(icons[cnt].gameObject);
            if (null != itemData)
            {
                IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(itemData, 前缀名图标, null, true, 16, -1, false, String.Empty, String.Empty);
                if (null != icon)
                {
                    icon.OnItemGridClick += OnRePrefixIconClick;
                    icon.SetData(BagType.bag, itemData, 1, true);
                }
                yield return 0;
            }
            UpdateButtonState();
        }

        /// <summary>
        /// Suffix twin of OnUpdatePrePrefixIcon, targeting 后缀名图标.
        /// </summary>
        private IEnumerator OnUpdateSufPrefixIcon(ItemBaseData itemData, bool put)
        {
            if (put)
                yield return StartCoroutine(DoFlyingIcon(itemData, 后缀名图标));

            IconViewItemBase[] icons = 后缀名图标.GetComponentsInChildren<IconViewItemBase>();
            for (int cnt = 0; cnt < icons.Length; cnt++)
                Destroy(icons[cnt].gameObject);
            if (null != itemData)
            {
                IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(itemData, 后缀名图标, null, true, 16, -1, false, String.Empty, String.Empty);
                if (null != icon)
                {
                    icon.OnItemGridClick += OnRePrefixIconClick;
                    icon.SetData(BagType.bag, itemData, 1, true);
                }
                yield return 0;
            }
            UpdateButtonState();
        }

        /// <summary>
        /// Clicking a slotted icon opens the remove popup with the 取下缀名 label.
        /// </summary>
        private bool OnRePrefixIconClick(IconViewItemBase icon, BagType bag, ItemBaseData itemData)
        {
            ItemDetailsPopupDialog dlg = PopupDialogView.Popup(弹框类型.物品详情, new PopupDialogView.ButtonEventHandler(OnGetOutPrefix), 物品操作类型.取下, itemData) as ItemDetailsPopupDialog;
            UILabel lbl = dlg.取下按钮.GetComponent<UILabel>();
            lbl.text = SharedShowStrings.取下缀名.ToString();
            return false;
        }

        /// <summary>
        /// Animates a clone of the item's grid icon to parent. It scrolls the grid to the item,
        /// then waits until no other clone is flying and the grid has loaded, so flights run one at
        /// a time. The clone is drawn above the grid panel, flies in a straight line at 图标飞行速度, and
        /// pulses its scale to 1.2 and back. It is then destroyed and mNowFlyingIcon is cleared.
        /// </summary>
        private IEnumerator DoFlyingIcon(ItemBaseData item, GameObject parent)
        {
            if (null != item)
            {
                int idx = SharedItemBag.Inst.GetShowIndex(item);
                mItemBag.格子.ScrollToIndex(idx, true);
            }

            while (null != mNowFlyingIcon || false == mItemBag.GridLoaded)
                yield return 0;

            IconViewDynamicItem icon = mItemBag[item.index];
            mNowFlyingIcon = Instantiate(icon.gameObject) as GameObject;
            Camera targetCam = null;
            Vector3 iconVPPos = mItemBag.BindToUpperRootObj(mItemBag.格子.滚动相机.滚动相机, mNowFlyingIcon, icon.transform, ref targetCam);
            ItemBaseData itemData = icon.ItemData;
            icon = mNowFlyingIcon.GetComponent<IconViewDynamicItem>();
            // Depth is set relative to the grid root so the clone draws over the grid.
            icon.depth = this.mItemBag.RootPanel.depth + 11;
            icon.SetData(BagType.bag, itemData, false);

            // The clone and its direct children move to layer 31; deeper descendants keep their
            // own layer.
            mNowFlyingIcon.layer = 31;
            for (int cnt = 0; cnt < mNowFlyingIcon.transform.childCount; cnt++)
            {
                Transform trans = mNowFlyingIcon.transform.GetChild(cnt);
                trans.gameObject.layer = mNowFlyingIcon.layer;
            }

            // Viewport coordinates bridge the two cameras: the slot's viewport point under the UI
            // camera is turned back into world space with targetCam.
            iconVPPos = SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.camera.WorldToViewportPoint(parent.transform.position);

            Vector3 startPos = mNowFlyingIcon.transform.position;
            Vector3 endPos = targetCam.ViewportToWorldPoint(iconVPPos);
            Vector3 flyDir = endPos - startPos;

            float dist = flyDir.magnitude;
            flyDir.Normalize();
            // Duration is distance over speed: 250 units at 500 per second take 0.5 s. Lerp uses
            // elapsed over duration, and the clone then snaps to the end point.
            float timer = dist / 图标飞行速度;
            float delay = 0;
            while (delay < timer)
            {
                yield return 0;
                delay += Time.deltaTime;
                mNowFlyingIcon.transform.position = Vector3.Lerp(startPos, endPos, delay / timer);
            }
            mNowFlyingIcon.transform.position = endPos;

            float scale = 1;
            while (scale < 1.2f)
            {
                yield return 0;
                scale += 图标缩放速度 * Time.deltaTime;
                mNowFlyingIcon.transform.localScale = new Vector3(scale, scale, scale);
            }
            while (scale > 1f)
            {
                yield return 0;
                scale -= 图标缩放速度 * Time.deltaTime;
                mNowFlyingIcon.transform.localScale = new Vector3(scale, scale, scale);
            }

            // Scale is zeroed before Destroy because Destroy takes effect only at the end of the
            // frame.
            mNowFlyingIcon.transform.localScale = Vector3.zero;
            GameObject.Destroy(mNowFlyingIcon);
            mNowFlyingIcon = null;
        }
        #region 动作函数
        /// <summary>
        /// Resets the view for a new selection. It stops every coroutine on this behaviour
        /// (flights, scans, material building) and destroys the flying clone. It empties labels and
        /// all slot and equip icons, and resets the selection, requirement lists, readiness and
        /// cost. Slotted prefix/suffix indexes survive, so their icons are rebuilt from the bag.
        /// mLastEquipLv returns to 99, which is why UpdateBefore saves and restores it. Callers
        /// must start new coroutines after this.
        /// </summary>
        private void DoClear()
        {
            //清除不需要的图标
            StopAllCoroutines();
            if (null != mNowFlyingIcon)
            {
                Destroy(mNowFlyingIcon);
            }
            mNowFlyingIcon = null;
            mLastEquipLv = 99;

            装备名.text = string.Empty;
            强化等级.text = string.Empty;
            前后缀名.text = string.Empty;
            基础属性.text = string.Empty;
            消耗铜钱.text = string.Empty;

            前缀名.text = string.Empty;
            后缀名.text = string.Empty;
            前缀属性.text = string.Empty;
            后缀属性.text = string.Empty;

            this.前缀名.gameObject.SetActive(false);
            this.后缀名.gameObject.SetActive(false);
            IconViewItemBase[] icons = null;
            for (int cnt = 0; cnt < 所需材料.Count; cnt++)
            {
                icons = 所需材料[cnt].GetComponentsInChildren<IconViewItemBase>();
                for (int ccnt = 0; ccnt < icons.Length; ccnt++)
                    Destroy(icons[ccnt].gameObject);
            }

            icons = 装备图标.GetComponentsInChildren<IconViewItemBase>();
            for (int cnt = 0; cnt < icons.Length; cnt++)
                Destroy(icons[cnt].gameObject);

            icons = 前缀名图标.GetComponentsInChildren<IconViewItemBase>();
            for (int cnt = 0; cnt < icons.Length; cnt++)
                Destroy(icons[cnt].gameObject);
            icons = 后缀名图标.GetComponentsInChildren<IconViewItemBase>();
            for (int cnt = 0; cnt < icons.Length; cnt++)
                Destroy(icons[cnt].gameObject);

            // The icon is rebuilt only while the bag still holds the slotted item.
            if (this.mSelectPreIndex != -1)
            {
                ItemBaseData item = SharedItemBag.Inst[(short)mSelectPreIndex];
                if (null != item)
                {
                    IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(item, 前缀名图标, null, true, 16, -1, false, String.Empty, String.Empty);
                    if (null != icon)
                    {
                        icon.OnItemGridClick += OnRePrefixIconClick;
                        icon.SetData(BagType.bag, item, 1, true);
                    }
                }
            }

            if (this.mSelectSufIndex != -1)
            {
                ItemBaseData item = SharedItemBag.Inst[(short)mSelectSufIndex];
                if (null != item)
                {
                    IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(item, 后缀名图标, null, true, 16, -1, false, String.Empty, String.Empty);
                    if (null != icon)
                    {
                        icon.OnItemGridClick += OnRePrefixIconClick;
                        icon.SetData(BagType.bag, item, 1, true);
                    }
                }
            }

            mSelectEquipBag = 装备背包类型.max;
            mSelectEquipIndex = -1;
            mNeedEquips.Clear();
            mNeedMaterials.Clear();
            mEquipMaterials.Clear();
            mMaterialReady = false;
            mNeedMoney = 0;

            UpdateButtonState();
            UpdateBagIconFlag();
        }
        /// <summary>
        /// Unless an icon is still flying, sends the upgrade request with the selected equip's
        /// location and the chosen materials. The equip's current Lv is stored afterwards, so a
        /// later redraw that finds a higher Lv plays the scan.
        /// </summary>
        private void OnIntensify()
        {
            if (null != mNowFlyingIcon)
            {
                return;
            }

            List<WriteInt32List> list = new List<WriteInt32List>();
            foreach (var item in mEquipMaterials.Values)
            {
                list.Add(item);
            }
            TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipIntensify>.Create(mSelectEquipBag, mSelectEquipIndex, list.ToArray()));

            EquipItemData equip = null;
            if (mSelectEquipBag == 装备背包类型.背包)
            {
                equip = SharedItemBag.Inst[(short)mSelectEquipIndex] as EquipItemData;
            }
            else
            {
                equip = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];
            }
            this.mLastEquipLv = (byte)equip.Lv;
        }
        /// <summary>
        /// Sends the reroll request, passing -1 for an empty slot, unless an icon is flying. Before
        /// sending, it records which slots were filled and sets mWaitRePrefixResult, so the next
        /// OnRefushUI goes to OnUpdateItemGrid.
        /// </summary>
        private void OnRePrefix()
        {
            if (null != mNowFlyingIcon)
            {
                return;
            }

            ItemBaseData preItem = SharedItemBag.Inst[(short)mSelectPreIndex];
            ItemBaseData sufItem = SharedItemBag.Inst[(short)mSelectSufIndex];
            this.mRePrefixHasPreItem = (null != preItem);
            this.mRePrefixHasSufItem = (null != sufItem);
            this.mWaitRePrefixResult = true;
            TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipUnIntensify>.Create(mSelectEquipBag, mSelectEquipIndex,
                mRePrefixHasPreItem ? mSelectPreIndex : -1,
                mRePrefixHasSufItem ? mSelectSufIndex : -1));
        }
        /// <summary>
        /// Handles the first bag update after a reroll request. A slot recorded as filled whose
        /// item is no longer in the bag was consumed. Its name animation replays, its index is
        /// cleared, and its scan coroutines are stopped and restarted by name so a repeat never
        /// runs two copies. DoCheckRePrefixEffectOvered then schedules the final redraw. The
        /// pending flags are cleared whether or not anything was waiting.
        /// </summary>
        public void OnUpdateItemGrid()
        {
            if (this.mWaitRePrefixResult)
            {
                ItemBaseData preItem = SharedItemBag.Inst[(short)mSelectPreIndex];
                ItemBaseData sufItem = SharedItemBag.Inst[(short)mSelectSufIndex];

                if (this.mRePrefixHasPreItem && preItem == null)
                {
                    this.前缀名动画.gameObject.SetActive(true);
                    this.前缀名动画.重播 = true;
                    mInUpdatePreAttr = true;
                    mSelectPreIndex = -1;
                    StopCoroutine("DoCheckRePrefixPreEffect");
                    StopCoroutine("DoUpdatePreAttrsStart");

                    StartCoroutine("DoCheckRePrefixPreEffect");
                    StartCoroutine("DoUpdatePreAttrsStart");
                }

                if (this.mRePrefixHasSufItem && sufItem == null)
                {
                    this.后缀名动画.gameObject.SetActive(true);
                    this.后缀名动画.重播 = true;
                    mInUpdateSufAttr = true;
                    mSelectSufIndex = -1;
                    StopCoroutine("DoCheckRePrefixSufEffect");
                    StopCoroutine("DoUpdateSufAttrsStart");

                    StartCoroutine("DoCheckRePrefixSufEffect");
                    StartCoroutine("DoUpdateSufAttrsStart");
                }

                StopCoroutine("DoCheckRePrefixEffectOvered");
                StartCoroutine("DoCheckRePrefixEffectOvered");
            }
            this.mRePrefixHasPreItem = false;
            this.mRePrefixHasSufItem = false;
            this.mWaitRePrefixResult = false;
        }
        /// <summary>
        /// Waits for the active name animations, then for both scans, then 0.5 s, and calls
        /// OnRefushUI. By then the wait and scan flags are clear, so the call flags an ordinary
        /// redraw.
        /// </summary>
        private IEnumerator DoCheckRePrefixEffectOvered()
        {
            while ((this.前缀名动画.gameObject.activeSelf && this.前缀名动画.isPlaying) ||
                    (this.后缀名动画.gameObject.activeSelf && this.后缀名动画.isPlaying))
            {
                yield return 0;
            }

            while (mInUpdatePreAttr || mInUpdateSufAttr)
                yield return 0;

            yield return new WaitForSeconds(0.5f);
            OnRefushUI();
        }
        /// <summary>
        /// Prefix reroll scan. It waits until the name animation is neither set to replay nor
        /// playing, then clears the slot icon. It shrinks 前缀属性面板 to 0 over 缀名扫描时间 with the strip
        /// shown, and restores the width while alpha is 0. It then writes the new prefix text,
        /// fades alpha up at 1 per second, restores the clip region, and clears mInUpdatePreAttr.
        /// Clearing the flag ends DoUpdatePreAttrsStart and lets OnRefushUI work again.
        /// </summary>
        private IEnumerator DoCheckRePrefixPreEffect()
        {
            while (this.前缀名动画.重播 || this.前缀名动画.isPlaying)
            {
                yield return 0;
            }

            StartCoroutine(OnUpdatePrePrefixIcon(null, false));
            this.前缀名动画.gameObject.SetActive(false);
            this.前缀条带效果.gameObject.SetActive(true);

            float width = this.前缀属性面板.width;
            float speed = width / 缀名扫描时间;
            while (width > 0)
            {
                yield return new WaitForFixedUpdate();
                width -= speed * Time.deltaTime;
                this.前缀属性面板.width = Mathf.RoundToInt(width);
            }
            this.前缀条带效果.gameObject.SetActive(false);
            this.前缀属性裁剪面板.alpha = 0;
            this.前缀属性面板.width = this.mPreScanPanelWidth;


            // The equip is re-read from the bag so the text shows its state after the reroll.
            EquipItemData equip = null;
            if (this.mSelectEquipBag == 装备背包类型.背包)
            {
                equip = SharedItemBag.Inst[(short)mSelectEquipIndex] as EquipItemData;
            }
            else
            {
                equip = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];
            }

            UpdateRePrefixPreAttr(equip);
            float aph = 0;
            while (aph < 1)
            {
                yield return 0;
                aph += Time.deltaTime * 1f;
                this.前缀属性裁剪面板.alpha = aph;
            }
            this.前缀属性裁剪面板.alpha = 1;
            this.前缀属性面板.width = this.mPreScanPanelWidth;
            Vector4 cr = this.前缀属性裁剪面板.baseClipRegion;
            cr.z = this.前缀属性面板.width;
            cr.x = -cr.z * 0.5f;
            this.前缀属性裁剪面板.baseClipRegion = cr;

            this.mInUpdatePreAttr = false;
        }
        /// <summary>
        /// While the prefix scan runs, keeps the clip region sized to the panel width with x =
        /// -width/2, so the region ends at the panel origin and shrinks from the left. The strip
        /// sits at x = -width, on that moving edge.
        /// </summary>
        private IEnumerator DoUpdatePreAttrsStart()
        {
            while (this.mInUpdatePreAttr)
            {
                yield return new WaitForFixedUpdate();
                Vector4 cr = this.前缀属性裁剪面板.baseClipRegion;
                cr.z = this.前缀属性面板.width;
                cr.x = -cr.z * 0.5f;
                this.前缀属性裁剪面板.baseClipRegion = cr;

                //范围打在这里
                Vector3 pPos = this.前缀条带效果.localPosition;
                pPos.x = -this.前缀属性面板.width;
                this.前缀条带效果.localPosition = pPos;
            }
        }

        /// <summary>
        /// Suffix twin of DoCheckRePrefixPreEffect, driven by 后缀名动画 and mInUpdateSufAttr; it
        /// restores 后缀属性面板 to mPreScanPanelWidth.
        /// </summary>
        private IEnumerator DoCheckRePrefixSufEffect()
        {
            while (this.后缀名动画.重播 || this.后缀名动画.isPlaying)
            {
                yield return 0;
            }

            StartCoroutine(OnUpdateSufPrefixIcon(null, false));
            this.后缀名动画.gameObject.SetActive(false);
            this.后缀条带效果.gameObject.SetActive(true);

            float width = this.后缀属性面板.width;
            float speed = width / 缀名扫描时间;
            while (width > 0)
            {
                yield return new WaitForFixedUpdate();
                width -= speed * Time.deltaTime;
                this.后缀属性面板.width = Mathf.RoundToInt(width);
            }
            this.后缀条带效果.gameObject.SetActive(false);
            this.后缀属性裁剪面板.alpha = 0;
            this.后缀属性面板.width = this.mPreScanPanelWidth;
            EquipItemData equip = null;
            if (this.mSelectEquipBag == 装备背包类型.背包)
            {
                equip = SharedItemBag.Inst[(short)mSelectEquipIndex] as EquipItemData;
            }
            else
            {
                equip = SharedItemBag.Inst[(装备物品类型)mSelectEquipIndex];
            }

            UpdateRePrefixSufAttr(equip);
            float aph = 0;
            while (aph < 1)
            {
                yield return 0;
                aph += Time.deltaTime * 1f;
                this.后缀属性裁剪面板.alpha = aph;
            }
            this.后缀属性裁剪面板.alpha = 1;
            this.后缀属性面板.width = this.mPreScanPanelWidth;
            Vector4 cr = this.后缀属性裁剪面板.baseClipRegion;
            cr.z = this.后缀属性面板.width;
            cr.x = -cr.z * 0.5f;
            this.后缀属性裁剪面板.baseClipRegion = cr;

            this.mInUpdateSufAttr = false;
        }
        /// <summary>
        /// Suffix twin of DoUpdatePreAttrsStart, looping while mInUpdateSufAttr is set.
        /// </summary>
        private IEnumerator DoUpdateSufAttrsStart()
        {
            while (this.mInUpdateSufAttr)
            {
                yield return new WaitForFixedUpdate();
                Vector4 cr = this.后缀属性裁剪面板.baseClipRegion;
                cr.z = this.后缀属性面板.width;
                cr.x = -cr.z * 0.5f;
                this.后缀属性裁剪面板.baseClipRegion = cr;

                //范围打在这里
                Vector3 pPos = this.后缀条带效果.localPosition;
                pPos.x = -this.后缀属性面板.width;
                this.后缀条带效果.localPosition = pPos;
            }
        }
        #endregion
        #region 静态方法
        /// <summary>
        /// Static check against the open view's requirements. Returns true when data's id matches a
        /// bag equip found for some required equipment id, skipping the selected equip's own index.
        /// For a match at the same Lv, sameLvEquip drops to the smallest ShowIndex seen, with -1
        /// meaning unset: -1, then icons 7 and 3, leave 3. Returns false with no view open or no
        /// requirements; item requirements alone never produce true.
        /// </summary>
        public static bool MakeItemMask(EquipItemData data, IconViewDynamicItem icon, ref int sameLvEquip)
        {
            if (null == EquipIntensifyView.Inst) return false;

            if (EquipIntensifyView.Inst.mNeedEquips.Count <= 0 &&
                EquipIntensifyView.Inst.mNeedMaterials.Count <= 0)
                return false;

            int count = 0;
            //相同装备
            for (int cnt = 0; cnt < EquipIntensifyView.Inst.mNeedEquips.Count; cnt++)
            {
                TwoData<int, byte> info = EquipIntensifyView.Inst.mNeedEquips[cnt];
                EquipItemData[] equips = SharedItemBag.Inst.FindEquips(BagType.bag, info.First, 0, ref count, false, new int[] { });
                if (null != equips && equips.Length > 0)
                {
                    for (int ccnt = 0; ccnt < equips.Length; ccnt++)
                    {
                        if (EquipIntensifyView.Inst.mSelectEquipIndex == equips[ccnt].index)
                            continue;

                        //替换材料啥的
                        if (equips[ccnt].id == data.id)
                        {
                            //相同装备记下最左边的一个, 而且是等级符合的
                            if (equips[ccnt].Lv == data.Lv)
                            {
                                if (-1 == sameLvEquip)
                                    sameLvEquip = icon.ShowIndex;

                                if (sameLvEquip > icon.ShowIndex)
                                    sameLvEquip = icon.ShowIndex;
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion
        #region UI动作
        /// <summary>
        /// Closes the grid panel before the base close.
        /// </summary>
        public override void OnClose()
        {
            if (null != mItemBag)
            {
                mItemBag.OnClose();
            }
            base.OnClose();
        }

        /// <summary>
        /// Removes the bag update handler added in InitView, so the event no longer calls into a
        /// destroyed view.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (null != InSceneLogicModel.Inst)
                InSceneLogicModel.Inst.OnUpdateItemBag -= OnRefushUI;
        }
        #endregion
    }
}
