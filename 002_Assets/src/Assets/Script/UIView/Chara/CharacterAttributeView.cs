/*
 * Shows a character panel with two tabs, an attribute list and an equipment bag, plus a rendered
 * model preview, for either the local player or another player whose data sits in
 * SharedPlayerInfo.LastPlayerInfo. InitView hooks up the equip cells, builds the attribute label
 * dictionary and starts loading the background texture, and CheckCanFadeIn blocks the fade-in
 * until that texture is shown. Once fade-in ends, one tab toggle is switched on, and OnTabChanged
 * fills in the page for the chosen tab. OnUpdateModelRenderer either creates a render target or
 * retunes the one it has, and the target's ready event fades the preview in. Most outside calls
 * only set dirty flags, which UpdateBefore consumes, and DestroyImpl releases the render target,
 * the background texture and the other player's cached data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Effects;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Task;
using Assets.Script.UIHlp;
using UnityEngine;
using Assets.Script.UIView.Template;

namespace Assets.Script.UIView.Chara
{
    public class CharacterAttributeView : UISingleViewFadePanel<CharacterAttributeView>
    {
        /// <summary>
        /// 显示其他玩家
        /// </summary>
        public bool 查看其他玩家;
        /// <summary>
        /// Shown on the attribute page and hidden on the bag page, swapped together with 背包面板 and
        /// the width of 整个底板.
        /// </summary>
        public GameObject 属性面板;
        /// <summary>
        /// 装备栏角色名字
        /// </summary>
        public UILabel 装备栏角色名字;
        /// <summary>
        /// 战斗力
        /// </summary>
        public UIImageLabel 战斗力;
        /// <summary>
        /// 装备栏角色等级
        /// </summary>
        public UILabel 装备栏等级;
        /// <summary>
        /// 角色等级
        /// </summary>
        public UILabelEx 等级;
        /// <summary>
        /// 角色当前经验
        /// </summary>
        public UILabelEx 当前经验;
        /// <summary>
        /// 角色所需经验
        /// </summary>
        public UILabelEx 需要经验;
        /// <summary>
        /// 技能经验
        /// </summary>
        public UILabelEx 技能经验;

        /// <summary>
        /// Holds the ItemGridsViewPanel, which UpdateItems creates here the first time the bag page
        /// opens.
        /// </summary>
        public GameObject 背包面板;

        /// <summary>
        /// Both tabs are hidden when viewing another player, so that mode only ever fills the
        /// attribute page, through DoWaitOtherPlayerInfo.
        /// </summary>
        public UIToggle 属性标签;
        public UIToggle 装备标签;
        /// <summary>
        /// Visible only for the local player while SharedItemBag.GottaNewEquip is set.
        /// </summary>
        public GameObject 新物品图标;

        /// <summary>
        /// Width given to 整个底板 when the attribute page is shown; 背包底板宽度 is used for the bag page.
        /// </summary>
        public int 属性底板宽度 = 890;
        public UIWidget 整个底板;
        public int 背包底板宽度 = 842;

        /// <summary>
        /// Always false while viewing another player, so for that player UpdateAttribute fills the
        /// full attribute page and UpdateItems returns early.
        /// </summary>
        public bool InEquipPage { get { return !查看其他玩家 && 装备标签.value; } }
        public static Vector2 背包界面位置 = new Vector2(226, 0);

        public UITexture 模型背景;
        /// <summary>
        /// Receives the render texture; its alpha goes from 0 to 1 in DoRTFadeIn, and
        /// DoWaitOtherPlayerInfo waits for it to reach 1.
        /// </summary>
        public UITexture 模型展示视口;

        /// <summary>
        /// These four values go to BeginTexture, but only 相机视口大小 and 模型旋转角度 are sent again to
        /// TextureChangeParams, so changes to the scale or offset affect only a newly created
        /// render target.
        /// </summary>
        public float 相机视口大小 = 1f;
        public float 视图缩放比例 = 1f;
        public Vector3 模型偏移 = Vector3.zero;

        /// <summary>
        /// Null until the first OnUpdateModelRenderer call; OnRenderTexDestroyed sets it back to
        /// null, so the next call creates a fresh target.
        /// </summary>
        public RenderTargetTexture 模型渲染图;
        public bool 重置渲染;
        /// <summary>
        /// 指引箭头
        /// </summary>
        public Transform 指引箭头;

        public Vector3 模型缩放比例 = new Vector3(0.5f, 0.5f, 0.5f);
        public float 模型旋转角度 = 90f;
        /// <summary>
        /// The same name is used to load the texture in InitView and to release it in DestroyImpl.
        /// </summary>
        public string 展示背景文件 = "CharacterViewBg.jpg";
        /// <summary>
        /// Time in seconds. With 0 the division gives infinity, so the fade loop ends after one
        /// frame and alpha is clamped to 1.
        /// </summary>
        public float 预览视图淡入时间 = 1f;

        /// <summary>
        /// Stays null until UpdateItems first shows the bag, so every use checks for null first.
        /// </summary>
        private ItemGridsViewPanel mItemBag;
        /// <summary>
        /// Maps each 基本属性类型 key to its label; DoWaitOtherPlayerInfo waits for it to be non-null.
        /// </summary>
        private Dictionary<Enum, UILabel> mDictAttributes;
        private CharacterEquipCellModel[] mEquipGrids;

        /// <summary>
        /// The bag and price flags remain pending while mItemBag is null, and apply in the first
        /// UpdateBefore after it exists.
        /// </summary>
        private bool mUpdateItemBag;
        private bool mUpdatePrices;
        private bool mUpdateAttrs;
        /// <summary>
        /// Set while DoUpdateEquips waits its one frame; any start in the meantime does nothing, so
        /// several requests in one frame become a single refresh.
        /// </summary>
        private bool mEquipInUpdate;
        private bool mInTaskGuide;
        /// <summary>
        /// Read only in OnFadeOvered, so ChangeToBagPage has an effect only if it is called before
        /// the fade-in finishes.
        /// </summary>
        private bool mAutoChangeToBag;

        public void OnUpdateGuide(bool inTaskGuide)
        {
            // Only stored here; it reaches the bag the next time UpdateItems runs.
            mInTaskGuide = inTaskGuide;
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // The guide arrow is made dynamic and fully opaque, then hidden until
            // DoGuideWaitInited places it.
            UIPanel panel = 指引箭头.GetComponent<UIPanel>();
            if (null != panel)
            {
                panel.widgetsAreStatic = false;
                panel.alpha = 1f;
            }
            指引箭头.gameObject.SetActive(false);

            // The preview starts transparent so that nothing appears before a render texture is
            // ready; its width follows the UI camera aspect, e.g. height 600 at 16:9 gives
            // (int)1066.67 = 1066.
            模型展示视口.alpha = 0;
            模型展示视口.enabled = true;
            模型展示视口.width = (int)(模型展示视口.height * SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.aspect);

            // By default GetComponentsInChildren finds only active cells, and each one found gets
            // the click handler.
            mEquipGrids = GetComponentsInChildren<CharacterEquipCellModel>();
            for (int i = 0; i < mEquipGrids.Length; i++)
            {
                mEquipGrids[i].OnEquipCellClicked += OnEquipGridCkicked;
            }
            
            if (查看其他玩家)
            {
                属性标签.gameObject.SetActive(false);
                装备标签.gameObject.SetActive(false);
                // For another player the data may not have arrived yet, so filling is left to a
                // coroutine that polls each frame.
                StartCoroutine(DoWaitOtherPlayerInfo());
            }
            else
            {
                属性标签.gameObject.SetActive(true);
                装备标签.gameObject.SetActive(true);
            }

            // Collects every 基本属性类型 value from 名字 upward while its integer is below 29; these keys
            // decide which labels GenEnumDictValues looks up.
            List<Enum> keys = new List<Enum>();
            for (基本属性类型 index = 基本属性类型.名字; (int)index < 29; index = (基本属性类型)(((int)index) + 1))
            {
                keys.Add(index);
            }
            mDictAttributes = SharedUIViewData.GenEnumDictValues(gameObject, keys, out mDictAttributes);

            // CheckCanFadeIn keeps the panel from fading in until OnImageLoaded runs and enables
            // 模型背景.
            UIResourceManager.LoadTexture(展示背景文件, OnImageLoaded);
            return true;
        }

        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn)
            {
                // Switching a toggle on is what selects the starting tab, which is the attribute
                // page unless ChangeToBagPage was called.
                if (!mAutoChangeToBag)
                {
                    属性标签.value = true;
                }
                else
                {
                    装备标签.value = true;
                }
                if (null != mItemBag)
                {
                    mItemBag.Already = true;
                }
            }
            // Runs after every fade, in or out, and for another player it returns early until
            // LastPlayerInfo exists.
            OnUpdateModelRenderer();
        }

        private bool OnImageLoaded(Texture tex)
        {
            // Returns false when the widget is already gone; otherwise enabling it is also what
            // releases CheckCanFadeIn.
            if (null == 模型背景)
            {
                return false;
            }
            模型背景.mainTexture = tex;
            模型背景.alpha = 1f;
            模型背景.enabled = true;
            return true;
        }

        protected override bool CheckCanFadeIn()
        {
            if (!模型背景.enabled)
            {
                return false;
            }
            return base.CheckCanFadeIn();
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // The parameters are ignored; the bag is only marked so that UpdateBefore rebuilds it.
            mUpdateItemBag = true;
            return true;
        }

        /// <summary>
        /// 指引升级装备
        /// </summary>
        public void OnGuideToEquipTab()
        {
            StartCoroutine("DoGuideWaitInited");
        }

        private IEnumerator DoGuideWaitInited()
        {
            // Polls once per frame until the base view reports that it is initialised and ready to
            // show.
            while (!mInited || !mReadyShowing)
            {
                yield return 0;
            }

            // Parented to the equip tab, the arrow sits 60 units to its left and moves with it;
            // UpdateItems hides it again.
            指引箭头.parent = 装备标签.transform;
            指引箭头.localPosition = new Vector3(-60, 0, 0);
            指引箭头.localScale = Vector3.one;
            指引箭头.gameObject.SetActive(true);
        }

        public void ChangeToBagPage()
        {
            mAutoChangeToBag = true;
        }

        public void OnUpdatePrices()
        {
            mUpdatePrices = true;
        }

        public void OnUpdateAttrs()
        {
            mUpdateAttrs = true;
        }

        public void OnUpdateEquip()
        {
            StartCoroutine(DoUpdateEquips());
        }

        private IEnumerator DoUpdateEquips()
        {
            if (!mEquipInUpdate)
            {
                mEquipInUpdate = true;
                // Waiting one frame lets several calls made in the same frame collapse into this
                // one pass.
                yield return 0;
                for (int i = 0; i < mEquipGrids.Length; i++)
                {
                    mEquipGrids[i].UpdateGrid(查看其他玩家);
                }
                // Refreshed after the grids because the preview uses the current weapon
                // attributes.
                OnUpdateModelRenderer();
                mEquipInUpdate = false;
            }
        }

        public void OnUpdateModelRenderer()
        {
            OtherPlayerInfo otherInfo = AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo;
            // Without the other player's data there is nothing to render, so the call does
            // nothing.
            if (查看其他玩家 && otherInfo == null)
            {
                return;
            }

            职业类型 jobType = 职业类型.max;
            int lvl = 0;
            if (!查看其他玩家)
            {
                jobType = (职业类型)LocalPlayer.Inst.Job;
                lvl = LocalPlayer.Inst.Lvl;
            }
            else
            {
                jobType = otherInfo.Job;
                lvl = otherInfo.Lv;
            }
            TwoData<byte, double>[] weaponAttrs = null;
            if (!查看其他玩家)
            {
                // The local list is copied to an array, while another player's attributes are
                // taken from SharedPlayerInfo as they are.
                weaponAttrs = LocalPlayer.Inst.BaseInfo.weaponBaseAttrs.ToArray();
            }
            else
            {
                weaponAttrs = AutoSingleT<SharedPlayerInfo>.Inst.OtherPlayerEquipEffectAttr;
            }
            if (模型渲染图 != null)
            {
                // An existing target is retuned in place instead of being created again, so the
                // events stay subscribed only once.
                RenderTargetManager.TextureChangeParams(模型渲染图, jobType, lvl, 相机视口大小, 模型旋转角度, weaponAttrs);
            }
            else
            {
                模型渲染图 = RenderTargetManager.BeginTexture(RTClientType.chara_view_model,
                    jobType, lvl,   //职业，等级
                    相机视口大小,    //视口大小
                    视图缩放比例, 模型缩放比例, 模型旋转角度, 模型展示视口.width, 模型展示视口.height, 模型背景.width, 模型背景.height,   //缩放，旋转，渲染尺寸
                    模型偏移,
                    weaponAttrs);
                // Subscribed only when a target is created; once OnRenderTexDestroyed clears the
                // field, the next call creates a new target and subscribes again.
                模型渲染图.OnReadyed += OnRenderTexReadyed;
                模型渲染图.OnDestroyed += OnRenderTexDestroyed;
            }
        }

        private void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            // Alpha is reset so that each new texture fades in from nothing.
            模型展示视口.alpha = 0;
            模型展示视口.mainTexture = rt;
            StartCoroutine(DoRTFadeIn());
        }

        private void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            模型渲染图 = null;
            模型展示视口.alpha = 0;
        }

        private IEnumerator DoRTFadeIn()
        {
            while (模型展示视口.alpha < 1f)
            {
                yield return 0;
                // Each frame adds deltaTime divided by the fade time, e.g. with 1 second at 60 fps
                // that is about 0.0167 per frame, so roughly 60 frames; the assignment after the
                // loop trims any overshoot to 1.
                模型展示视口.alpha += Time.deltaTime / 预览视图淡入时间;
            }
            模型展示视口.alpha = 1f;
        }

        private IEnumerator DoWaitOtherPlayerInfo()
        {
            // Attributes are filled only after the data and the label dictionary exist and the
            // preview has fully faded in, and that fade needs a render target, which
            // OnUpdateModelRenderer creates once LastPlayerInfo is set.
            while (AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo == null || mDictAttributes == null || 模型展示视口.alpha < 1f)
            {
                yield return 0;
            }

            OnUpdateEquip();
            UpdateAttribute();
        }

        public void OnTabChanged()
        {
            // Each toggle change also fires for the toggle being turned off; returning then means
            // only the newly selected tab acts.
            if (!UIToggle.current.value)
            {
                return;
            }
            if (!查看其他玩家)
            {               
                OnUpdateEquip();
                if (UIToggle.current == 装备标签)
                {
                    UpdateItems();
                }
                else if (UIToggle.current == 属性标签)
                {
                    UpdateAttribute();
                }
            }
        }

        private void UpdateAttribute()
        {
            // The bag page shows only level and combat value, so only those two labels are
            // refreshed and the layout is left as it is.
            if (InEquipPage)
            {
                int lvl = 0;
                int cbt = 0;
                if (查看其他玩家)
                {
                    OtherPlayerInfo info = AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo;
                    lvl = info.Lv;
                    cbt = info.CombatInfo.FightValue;
                }
                else
                {
                    LocalPlayer op = LocalPlayer.Inst;
                    lvl = op.Lvl;
                    cbt = op.CombatInfo.FightValue;
                }
                等级.text = lvl.ToString();
                战斗力.Text = cbt.ToString();
                return;
            }

            // Otherwise the view switches to the attribute layout and then writes every label.
            OnUpdateNewItemIcon();

            背包面板.SetActive(false);
            整个底板.width = 属性底板宽度;
            属性面板.SetActive(true);

            string name = string.Empty;
            职业类型 job = 职业类型.max;
            int lvl1 = 0;
            long exp = 0;
            int skillexp = 0;
            string playerTitle = string.Empty;//暂时无称号
            string guideName = string.Empty;
            PlayerCombatInfo cbtInfo = null;
            int ringWinNum = 0;
            if (查看其他玩家)
            {
                OtherPlayerInfo info = AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo;
                name = info.Name;
                lvl1 = info.Lv;
                job = info.Job;
                exp = info.Exp;
                skillexp = info.SkillExp;
                guideName = info.GuideName;
                cbtInfo = info.CombatInfo;
                ringWinNum = info.RingWinNum;
            }
            else
            {
                LocalPlayer op = LocalPlayer.Inst;
                name = op.ActorName;
                lvl1 = op.Lvl;
                job = (职业类型)op.Job;
                exp = op.ConsumeInfo.Exp;
                skillexp = op.ConsumeInfo.SkillExp;
                guideName = string.Empty;
                cbtInfo = op.CombatInfo;
                ringWinNum = op.BaseInfo.RingWinNum;
            }

            装备栏角色名字.text = name;

            //下一级需要的经验
            long nexp = RoleLuaTable.Inst[(int)job, lvl1].LvlUpNeedExp;
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.名字, name, ref mDictAttributes);
            等级.text = lvl1.ToString();
            // Experience is read for another player but shown as "-" in all three experience
            // labels.
            if (查看其他玩家)
            {
                当前经验.text = "-";
                需要经验.text = "-";
                技能经验.text = "-";
            }
            else
            {
                当前经验.text = exp.ToString();
                需要经验.text = nexp.ToString();
                技能经验.text = skillexp.ToString();
            }

            // Title and guild labels are written only when the value is non-empty, so an empty
            // value leaves the previous text in place.
            if (!string.IsNullOrEmpty(playerTitle))
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.称号, playerTitle, ref mDictAttributes);
            }
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.擂台胜场, ringWinNum, ref mDictAttributes);
            if (!string.IsNullOrEmpty(guideName))
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.帮会, guideName, ref mDictAttributes);
            }
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.生命, cbtInfo.MaxHP, ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.移动速度, (int)cbtInfo.MoveSpeed, ref mDictAttributes);
            // If the minimum attack exceeds the maximum, the minimum is shown for both ends, e.g.
            // 120/100 is passed as 120,120. If both are 0 a single 0 is passed; otherwise the
            // range is passed as min,max. The three elemental attacks below follow the same
            // pattern.
            if (cbtInfo.MinATK > cbtInfo.MaxATK)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.普通攻击, cbtInfo.MinATK, cbtInfo.MinATK, ref mDictAttributes);
            }
            else if (cbtInfo.MinATK == 0 && cbtInfo.MaxATK == 0)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.普通攻击, 0, ref mDictAttributes);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.普通攻击, cbtInfo.MinATK, cbtInfo.MaxATK, ref mDictAttributes);
            }

            if (cbtInfo.MinWaterATK > cbtInfo.MaxWaterATK)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.水系攻击, cbtInfo.MinWaterATK, cbtInfo.MinWaterATK, ref mDictAttributes);
            }
            else if (cbtInfo.MinWaterATK == 0 && cbtInfo.MaxWaterATK == 0)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.水系攻击, 0, ref mDictAttributes);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.水系攻击, cbtInfo.MinWaterATK, cbtInfo.MaxWaterATK, ref mDictAttributes);
            }

            if (cbtInfo.MinFireATK > cbtInfo.MaxFireATK)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.火系攻击, cbtInfo.MinFireATK, cbtInfo.MinFireATK, ref mDictAttributes);
            }
            else if (cbtInfo.MinFireATK == 0 && cbtInfo.MaxFireATK == 0)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.火系攻击, 0, ref mDictAttributes);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.火系攻击, cbtInfo.MinFireATK, cbtInfo.MaxFireATK, ref mDictAttributes);
            }

            if (cbtInfo.MinThundATK > cbtInfo.MaxThundATK)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.雷系攻击, cbtInfo.MinThundATK, cbtInfo.MinThundATK, ref mDictAttributes);
            }
            else if (cbtInfo.MinThundATK == 0 && cbtInfo.MaxThundATK == 0)
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.雷系攻击, 0, ref mDictAttributes);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(基本属性类型.雷系攻击, cbtInfo.MinThundATK, cbtInfo.MaxThundATK, ref mDictAttributes);
            }

            SharedUIViewData.UpdateAttributeLabel(基本属性类型.普通防御, cbtInfo.Defense, ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.水系防御, cbtInfo.WaterDef, ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.火系防御, cbtInfo.FireDef, ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.雷系防御, cbtInfo.ThundDef, ref mDictAttributes);
            // Rates are stored as fractions and shown as percentages with two decimals, e.g. 0.125
            // gives "12.50%".
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.减速触发, string.Format("{0}%", (cbtInfo.ReduceRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.减速抵抗, string.Format("{0}%", (cbtInfo.ReduceResistRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.灼烧触发, string.Format("{0}%", (cbtInfo.FiringRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.灼烧抵抗, string.Format("{0}%", (cbtInfo.FiringResistRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.致盲触发, string.Format("{0}%", (cbtInfo.BlindRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.致盲抵抗, string.Format("{0}%", (cbtInfo.BlindResistRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.命中, cbtInfo.Hit, ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.躲闪, cbtInfo.Dodge, ref mDictAttributes);
           
            // CritItst is cast to float before formatting, e.g. 0.3 gives "30.00%".
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.暴击度, string.Format("{0:F2}%", ((float)cbtInfo.CritItst * 100f)), ref mDictAttributes);

            double min_crit = ConstLuaTable.Inst.SingleValue(ConstName.MIN_CRIT_RATIO);
            double crit_base_param = ConstLuaTable.Inst.SingleValue(ConstName.CRIT_BASE_PARAM);
            double crit_level_fix_param = ConstLuaTable.Inst.SingleValue(ConstName.CRIT_LEVEL_FIX_PARAM);
            // The crit chance shrinks as the level grows, e.g. with a minimum of 0.05, a base of
            // 1000, a level factor of 1, level 10 and rank 550: 0.05 + 550 / (1000 + 100) = 0.55,
            // shown as "550(55.00%)".
            double critvalue = min_crit + cbtInfo.CritRank / (crit_base_param + lvl1 * lvl1 * crit_level_fix_param);
            string str = string.Empty;
            // A flat Crit bonus is added as a second percentage only when it is nonzero, e.g.
            // "550(55.00%+3.00%)".
            if (cbtInfo.Crit == 0.0)
            {
                str = string.Format("{0}({1}%)", cbtInfo.CritRank, (critvalue * 100.0).ToString("f2"));
            }
            else
            {
                str = string.Format("{0}({1}%+{2}%)", cbtInfo.CritRank, (critvalue * 100.0).ToString("f2"), (cbtInfo.Crit * 100.0).ToString("f2"));
            }

            SharedUIViewData.UpdateAttributeLabel(基本属性类型.暴击, str, ref mDictAttributes);

            SharedUIViewData.UpdateAttributeLabel(基本属性类型.吸血率, string.Format("{0}%", (cbtInfo.Blood * 100d).ToString("f2")), ref mDictAttributes);

            double min_fatal = ConstLuaTable.Inst.SingleValue(ConstName.MIN_FATAL_RATIO);
            double fatal_base_param = ConstLuaTable.Inst.SingleValue(ConstName.FATAL_BASE_PARAM);
            double fatal_level_fix_param = ConstLuaTable.Inst.SingleValue(ConstName.FATAL_LEVEL_FIX_PARAM);
            // The same formula as for crit, using the fatal constants and with no extra bonus
            // term.
            double fatalvalue = min_fatal + cbtInfo.Fatal / (fatal_base_param + lvl1 * lvl1 * fatal_level_fix_param);
            string fatalstr = string.Format("{0}({1}%)", cbtInfo.Fatal, (fatalvalue * 100.0).ToString("f2"));
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.致命, fatalstr, ref mDictAttributes);

            SharedUIViewData.UpdateAttributeLabel(基本属性类型.击飞率, string.Format("{0}%", (cbtInfo.ClobberRate * 100d).ToString("f2")), ref mDictAttributes);
            SharedUIViewData.UpdateAttributeLabel(基本属性类型.抗击飞率, string.Format("{0}%", (cbtInfo.ClobberResistRate * 100d).ToString("f2")), ref mDictAttributes);

            战斗力.Text = cbtInfo.FightValue.ToString();
            装备栏等级.text = lvl1.ToString();
        }

        private void UpdateItems()
        {
            // The guide arrow is hidden whenever this runs, including when it returns early.
            指引箭头.gameObject.SetActive(false);
            if (!InEquipPage)
            {
                return;
            }
            if (!查看其他玩家)
            {
                // Clearing the flag before OnUpdateNewItemIcon hides the new-item icon once the
                // local player has opened the bag.
                SharedItemBag.GottaNewEquip = false;
            }
            OnUpdateNewItemIcon();

            属性面板.SetActive(false);
            整个底板.width = 背包底板宽度;
            背包面板.SetActive(true);

            if (null == mItemBag)
            {
                // Created once and kept for the view's lifetime; later visits only refresh it.
                mItemBag = SharedUIViewData.AddItemGridPanel(背包面板);
                mItemBag.Already = true;
            }

            mItemBag.UpdateBag(背包显示场合.人物属性界面);
            mItemBag.OnUpdateGuide(mInTaskGuide);
            // Prices always come from the local player's consume info.
            mItemBag.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);
        }

        private void OnEquipGridCkicked(装备物品类型 etype)
        {
            // The slot is looked up in the other player's data or in the local bag; an empty slot
            // opens nothing.
            EquipItemData ed = 查看其他玩家 ? SharedPlayerInfo.Inst.LastPlayerInfo[etype] : AutoSingleT<SharedItemBag>.Inst[etype];
            if (ed != null)
            {
                if (查看其他玩家)
                {
                    // Another player's item opens a detail popup with no operation, while the
                    // local player's item allows the 装备 operation.
                    PopupDialogView.Popup(弹框类型.装备物品详情, 物品操作类型.max, BagType.equip, ed, false);
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.角色装备详情, 物品操作类型.装备, BagType.equip, ed, false);
                }
            }
        }

        protected override void UpdateBefore()
        {
            // Consumes the dirty flags set by OnRefushUI, OnUpdatePrices and OnUpdateAttrs, so
            // several requests between updates cause one refresh each.
            if (mUpdateItemBag && null != mItemBag)
            {
                mItemBag.ClearAndUpdateBag();
                mUpdateItemBag = false;
            }

            if (mUpdatePrices && null != mItemBag)
            {
                mItemBag.UpdatePrices(LocalPlayer.Inst.ConsumeInfo);
                mUpdatePrices = false;
            }

            if (mUpdateAttrs)
            {
                UpdateAttribute();
                mUpdateAttrs = false;
            }   
        }

        public void OnUpdateNewItemIcon()
        {
            // Another player's view never shows the icon; for the local player it follows
            // GottaNewEquip.
            if (查看其他玩家)
            {
                新物品图标.SetActive(false);
            }
            else if (SharedItemBag.GottaNewEquip)
            {
                新物品图标.SetActive(true);
            }
            else
            {
                新物品图标.SetActive(false);
            }
        }

        public override void OnClose()
        {
            if (null != mItemBag)
            {
                // The bag is closed first, then the base view.
                mItemBag.OnClose();
            }
            base.OnClose();            
        }

        protected override void DestroyImpl()
        {
            if (查看其他玩家)
            {
                // Clearing the cached data means the next view of another player waits for fresh
                // data, instead of showing this one.
                AutoSingleT<SharedPlayerInfo>.Inst.ClearLastPlayerInfo();
            }
            if (模型渲染图 != null)
            {
                RenderTargetManager.EndTexture(模型渲染图);
            }
            // The texture is released only when the resource manager instance still exists.
            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
                SingletonMBT<UIResourceManager>.Inst.RemoveTexture(展示背景文件);
            }
        }
    }
}
