/*
 * Runs a skill screen with an active-skill tab and a passive-skill tab. It fills each tab's grids
 * from the player's learned skills and from SkillLuaTable, shows the player's currency counters,
 * and, for the selected grid, shows a requirement panel or a hint object. Selecting a grid stores
 * its position in static members of SharedPlayerSkillList. The description, preview and refresh
 * code all read that position back. Outside callers only raise flags through OnUpdatePrices and
 * OnUpdateSkills. UpdateBefore applies those flags once per update, together with the pending
 * default selection left by a list rebuild. Active skills can be previewed in a render-target
 * texture that fades in over the viewport once it is ready.
 */
using System.Collections;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Skill
{
    /// <summary>
    /// Inherits the mInited, mReadyShowing and mFadeIn flags that the coroutines below poll, and
    /// overrides the base InitView, UpdateBefore and DestroyImpl hooks.
    /// </summary>
    public class SkillUIView : UISingleViewFadePanel<SkillUIView>
    {
        #region 按钮

        // ** 会去LocalPlayer实例获取货币数据更新货币数量显示(*UpdatePrices)
        // ** 会通知列表去获取数据并分配(*UpdateSkillList)
        public bool 重置预览 = false;
        /// <summary>
        /// Used as the divisor in both fade coroutines, so it is the fade length in seconds: with 1
        /// the alpha covers 0 to 1 in about one second, and with 0.5 in about half a second.
        /// </summary>
        public float 预览视图淡入时间 = 1f;

        /// <summary>
        /// Set during a list rebuild to the grid that matches the last-selected position.
        /// UpdateBefore calls DoSelected on it at the next update and then clears it, so the
        /// selection runs after the grid has been unlocked or locked.
        /// </summary>
        private ActiveSkillToggle mDefaultActiveSkill = null;
        private PassiveSkillToggle mDefaultPassiveSkill = null;


        /// <summary>
        /// Returns false without doing any of the setup below if the base initialisation fails.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            被动描述面板.alpha = 1f;
            指引箭头.gameObject.SetActive(false);
            // The viewport starts fully transparent and only becomes visible through DoRTFadeIn
            // once a preview texture is ready.
            主动技能展示视口.alpha = 0;
            // Width is derived from the height and the UI camera aspect, so the render texture
            // requested later with these sizes matches the screen shape; for example, height 400
            // at aspect 1.777 gives 710.8, which is truncated to 710.
            主动技能展示视口.width = (int)(主动技能展示视口.height * SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.aspect);
            // Keeps the starting texture so OnRenderTextureDestroyed can put it back when the
            // preview render target goes away.
            mPrepareTexture = 主动技能展示视口.mainTexture;
            UpdatePrices();
            预览菊花.gameObject.SetActive(false);
            return true;
        }

        /// <summary>
        /// Setting the toggle is deferred through a coroutine because it must wait for the fade-in
        /// to end.
        /// </summary>
        public void ChangeToPassivePage()
        {
            StartCoroutine(DoWaitChangeToPassivePage());
        }
        private IEnumerator DoWaitChangeToPassivePage()
        {
            while(mFadeIn) yield return 0;

            被动技能页标按钮.value = true;
        }
        public void OnGuideToPassiveTab()
        {
            // Started by method name, so it can also be stopped by that name through Unity's
            // StopCoroutine(string).
            StartCoroutine("DoGuideWaitInited");
        }
        /// <summary>
        /// Waits until the panel is initialised, ready to show and no longer fading. It then
        /// parents the guide arrow under the passive tab button, 80 units to its left at unit
        /// scale. UpdatePassiveSkillList hides the arrow again when the passive unlock guide is
        /// running.
        /// </summary>
        IEnumerator DoGuideWaitInited()
        {
            while (!mInited || !mReadyShowing || mFadeIn) yield return 0;

           指引箭头.parent = 被动技能页标按钮.transform;
           指引箭头.localPosition = new Vector3(-80, 0, 0);
           指引箭头.localScale = Vector3.one;
           指引箭头.gameObject.SetActive(true);
        }
        /// <summary>
        /// Only raises a flag; UpdateBefore does the work, so several calls within one frame lead
        /// to a single refresh.
        /// </summary>
        public void OnUpdatePrices()
        {
            mUpdatePrices = true;
        }
        public void OnUpdateSkills()
        {
            mUpdateSkills = true;
        }
        /// <summary>
        /// Copies four counters from LocalPlayer's ConsumeInfo into the labels; if the player or
        /// ConsumeInfo is null, the labels keep their previous text.
        /// </summary>
        public void UpdatePrices()
        {
            var player = LocalPlayer.Inst;
            if (player != null && player.ConsumeInfo != null)
            {
                元宝数量.text = player.ConsumeInfo.Gold.ToString();
                铜钱数量.text = player.ConsumeInfo.Money.ToString();
                技能经验数量.text = player.ConsumeInfo.SkillExp.ToString();
                被动技能点数.text = player.ConsumeInfo.PassiveSkillPt.ToString();
            }
        }
        /// <summary>
        /// Rebuilds only the list of the tab whose toggle is on; if neither toggle is on, nothing
        /// changes.
        /// </summary>
        public void UpdateSkillList()
        {
            if (主动技能页标按钮.value)
            {
                UpdateActiveSkillList();
            }
            else if (被动技能页标按钮.value)
            {
                UpdatePassiveSkillList();
            }
        }
        /// <summary>
        /// Each active grid ends up unlocked with learned data, locked with an unlock level, or
        /// untouched when neither the player nor the table has a skill for its slot and index.
        /// </summary>
        public void UpdateActiveSkillList()
        {
            if (!主动技能页标按钮.value)
                return;

            // 角标清理
            if (SharedPlayerSkillList.CanIntensifyActiveSkill)
            {
                SharedPlayerSkillList.CanIntensifyActiveSkill = false;
                if (null != NoFightMainView.Inst)
                    NoFightMainView.Inst.OnUpdateCanSkillIcon(false);
            }
            被动技能页.SetActive(false);
            主动技能页.SetActive(true);
            OnUpdateCanSkillIcon();
            // The passive point counter is hidden on this page and shown again by
            // UpdatePassiveSkillList.
            被动技能点数.transform.parent.gameObject.SetActive(false);



            var playerSkills = SharedPlayerSkillList.Inst;
            for (var i = 0; i < 主动技能格.Length; ++i)
            {
                主动技能格[i].OnSelectSkill += OnActiveSkillSelected;
                // Looks up the learned skill at the grid's slot and index; null means the player
                // has not learned it.
                var info = playerSkills[主动技能格[i].槽, 主动技能格[i].索引];
                if (info != null)
                {

                    // A non-null GetAdvPreSkillData result becomes the last DoUnlock argument,
                    // which marks the learned skill as the form reached through 进阶.
                    var preVal = SkillLuaTable.Inst.GetAdvPreSkillData(info.ID);
                    主动技能格[i].DoUnlock(info.ID, info.TotalLv, info.AddLv, 主动技能格[i].槽, (byte)主动技能格[i].索引, null != preVal ? true : false);
                }
                else
                {
                    // For an unlearned skill, the job's table entry for the same slot and index is
                    // used; if that is also null, the grid keeps whatever state it had.
                    var val = SkillLuaTable.Inst[(职业类型)LocalPlayer.Inst.Job, 主动技能格[i].槽, 主动技能格[i].索引];
                    if (val != null)
                    {
                        var advPreVal = SkillLuaTable.Inst.GetAdvPreSkillData(val.ID);
                        // An entry with a positive AdvNextSkillID, or one with no
                        // GetAdvPreSkillData result, is simply locked at the table's unlock level.
                        if (val.AdvNextSkillID > 0 || advPreVal == null)
                        {
                            主动技能格[i].DoLocked(val.UnLockLv, val.ID, 主动技能格[i].槽, val.Name, false);
                        }
                        else  // 当前槽位技能上一级未进阶的情况判断
                        {
                            // GetAdvUnLockLvs holds one entry per 进阶 step for the job, and
                            // AlreadyAvdSkills counts the steps already taken. For example, with 3
                            // entries and 1 taken, advVal is entry 1.
                            var canAdvLvs = RoleLuaTable.Inst.GetAdvUnLockLvs((职业类型)LocalPlayer.Inst.Job);
                            if (canAdvLvs == null)
                            {
                                主动技能格[i].DoLocked(val.UnLockLv, val.ID, 主动技能格[i].槽, val.Name, false);
                            }
                            else
                            {
                                var alreadyDatas = SharedPlayerSkillList.Inst.AlreadyAvdSkills;
                                // When the steps taken already equal or exceed the job's list, the
                                // grid stays locked at the table unlock level.
                                if (alreadyDatas.Count >= canAdvLvs.Count)
                                {
                                    主动技能格[i].DoLocked(val.UnLockLv, val.ID, 主动技能格[i].槽, val.Name, false);
                                }
                                else
                                {
                                    var advVal = canAdvLvs[alreadyDatas.Count];
                                    // With active skill points, the grid shows the learned skill
                                    // at index 0 of the same slot, unlocked and marked; if that
                                    // base skill is missing, the grid keeps its prior state.
                                    if (LocalPlayer.Inst.ConsumeInfo.ActiveSkillPt > 0)
                                    {
                                        info = AutoSingleT<SharedPlayerSkillList>.Inst[主动技能格[i].槽, 0];
                                        if (null != info)
                                            主动技能格[i].DoUnlock(info.ID, info.TotalLv, info.AddLv, 主动技能格[i].槽, (byte)主动技能格[i].索引, true);
                                    }
                                    else
                                    {
                                        // With no points, the grid is locked at advVal.First + 1;
                                        // for example, a First of 40 shows unlock level 41.
                                        主动技能格[i].DoLocked(advVal.First + 1, val.ID, 主动技能格[i].槽, val.Name, true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Remembers the grid that matches the stored slot and index, so UpdateBefore can
                // reselect it after the rebuild.
                var selectedData = SharedPlayerSkillList.LastSelectedActiveGridIndex;
                if (主动技能格[i].槽 == selectedData.First && 主动技能格[i].索引 == selectedData.Second)
                {
                    mDefaultActiveSkill = 主动技能格[i];
                }
            }
        }
        /// <summary>
        /// The passive grid position i is used as the player skill index and as the table index,
        /// and is also written into 技能格索引 before the lookups.
        /// </summary>
        public void UpdatePassiveSkillList()
        {
            if (!被动技能页标按钮.value)
                return;

            // Opening the passive page ends the passive unlock guide by setting ProcessType to
            // max, and hides the arrow shown by DoGuideWaitInited.
            if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.被动技能解锁)
            {
                AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
                指引箭头.gameObject.SetActive(false);
            }

            // 角标清理
            if (SharedPlayerSkillList.CanIntensifyPassiveSkill)
            {
                SharedPlayerSkillList.CanIntensifyPassiveSkill = false;
                if (null != NoFightMainView.Inst)
                    NoFightMainView.Inst.OnUpdateCanSkillIcon(false);
            }

            主动技能页.SetActive(false);
            被动技能页.SetActive(true);
            // The passive page's child panel is forced to full alpha each time the page is shown.
            var panel = 被动技能页.GetComponentInChildren<UIPanel>();
            panel.alpha = 1f;
            OnUpdateCanSkillIcon();
            被动技能点数.transform.parent.gameObject.SetActive(true);

            var player = LocalPlayer.Inst;
            if (player != null && player.ConsumeInfo != null)
            {
                被动技能点数.text = player.ConsumeInfo.PassiveSkillPt.ToString();
            }
            var playerSkills = SharedPlayerSkillList.Inst;
            for (var i = 0; i < 被动技能格.Length; ++i)
            {
                被动技能格[i].技能格索引 = i;
                被动技能格[i].OnSelectSkill += OnPassiveSkillSelected;
                var info = playerSkills[i];
                if (info != null)
                {
                    被动技能格[i].DoUnlock(info.ID, info.TotalLv, info.AddLv);
                }
                else
                {
                    var val = SkillLuaTable.Inst[(职业类型)LocalPlayer.Inst.Job, 被动技能格[i].技能格索引];
                    if (val != null)
                    {
                        // Grids with no table entry for the job are hidden, so a job with fewer
                        // passive skills shows fewer grids.
                        被动技能格[i].gameObject.SetActive(true);
                        被动技能格[i].DoLocked(val.UnLockLv, val.ID, 0, val.Name);
                    }
                    else
                    {
                        被动技能格[i].gameObject.SetActive(false);
                    }
                }
                // The grid at the stored passive index becomes the default selection applied in
                // UpdateBefore.
                if (i == SharedPlayerSkillList.LastSelectedPassiveGridIndex)
                {
                    mDefaultPassiveSkill = 被动技能格[i];
                }
            }
        }
        /// <summary>
        /// Reacts to the toggle that raised the callback and returns when UIToggle.current is null.
        /// Both list methods return early when their own toggle is off, so a callback for a toggle
        /// being switched off changes nothing.
        /// </summary>
        public void OnChangePage()
        {
            if (!UIToggle.current) return;
            if (UIToggle.current == 主动技能页标按钮)
            {
                UpdateActiveSkillList();
            }
            else
            {
                UpdatePassiveSkillList();
            }
        }

        #endregion

        #region 技能面板
        public GameObject 升级对象;
        public GameObject 进阶对象;
        public UIToggle 主动技能页标按钮;
        public UIToggle 被动技能页标按钮;
        public GameObject 主动技能页;
        public GameObject 被动技能页;
        public GameObject 主动升级角标;
        public GameObject 被动升级角标;
        // 价格
        public UILabel 元宝数量;
        public UILabel 铜钱数量;
        public UILabel 技能经验数量;
        public UILabel 被动技能点数;
        // Desc
        public SkillDescRichTextView 主动技能描述;
        public SkillDescRichTextView 被动技能描述;
        public UIPanel 被动描述面板;
        // 条件与消耗
        public ActiveSkillIntensifyView 主动技能升级需求;
        public ActiveSkillIntensifyView 主动技能进阶需求;
        public PassiveSkillLevelUpView 被动技能升级需求;
        public GameObject 未解锁提示;
        public GameObject 未进阶提示;
        public GameObject 等级已满提示;
        public GameObject 已进阶提示;
        public GameObject 不可升级;
        public Transform 指引箭头;

        public UITexture 主动技能展示视口;
        public ActiveSkillToggle[] 主动技能格;
        public PassiveSkillToggle[] 被动技能格;

        /// <summary>
        /// Null until OnUpdatePreView starts a preview. It is released and reset to null when a
        /// passive skill is selected, and released in DestroyImpl.
        /// </summary>
        public RenderTargetTexture 预览渲染图;

        /// <summary>
        /// These per-job arrays are indexed directly with player.Job in OnUpdatePreView, so each
        /// needs an element for every job value the player can have, or the lookup throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int[] 预览场景ID;
        public Vector3[] 预览场景坐标;
        public Vector2[] 摄像机跟随坐标偏移;
        public float[] 渲染视口大小;
        public float[] 技能重播间隔;

        // 预览控制器
        public UIWidget 预览控制;
        // 预览菊花
        public UIWidget 预览菊花;

        /// <summary>
        /// -1 means no skill is selected; in that case the request handlers show an error dialog
        /// instead of sending anything.
        /// </summary>
        private int mSelectedSkillID = -1;

        // ** 通知货币显示需要觉新
        private bool mUpdatePrices = false;
        // ** 通知技能列表需要刷新
        private bool mUpdateSkills = false;

        private Texture mPrepareTexture = null;
        /// <summary>
        /// Set once a preview has started. While it is set, OnPlayPreView ignores further calls,
        /// and selecting another active skill updates the running preview in place.
        /// </summary>
        private bool mPreviewPlaying = false;

        #region UI事件响应
        /// <summary>
        /// Stores the slot and index in the static LastSelectedActiveGridIndex, which
        /// UpdateSelectSkillDesc and OnUpdatePreView read back. The sender's AlreadyAdv flag
        /// selects the 已进阶提示 branch.
        /// </summary>
        private void OnActiveSkillSelected(
            ActiveSkillToggle sender,
            技能槽位 s, int index, int id, byte lv)
        {
            mSelectedSkillID = id;
            SharedPlayerSkillList.LastSelectedActiveGridIndex.First = s;
            SharedPlayerSkillList.LastSelectedActiveGridIndex.Second = index;
            UpdateSelectSkillDesc(true, sender.AlreadyAdv);
        }
        /// <summary>
        /// Only the passive index is stored; the description is shown with the non-active branch.
        /// </summary>
        private void OnPassiveSkillSelected(int index, int id, byte lv)
        {
            mSelectedSkillID = id;

            SharedPlayerSkillList.LastSelectedPassiveGridIndex = index;
            UpdateSelectSkillDesc(false, false);
        }
        /// <summary>
        /// Sends a 升级 intensify request for the stored skill ID through the TCP network singleton.
        /// </summary>
        private void OnActiveSkillLevelUp()
        {
            if (mSelectedSkillID != -1)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SkillIntensify>.Create(技能强化类型.升级, mSelectedSkillID));
            }
            else
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.所选技能无效.ToString() + SharedShowStrings.无法升级.ToString());
            }
        }
        /// <summary>
        /// Same as the 升级 handler, but with the 进阶 intensify type.
        /// </summary>
        private void OnActiveSkillAdvanced()
        {
            if (mSelectedSkillID != -1)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SkillIntensify>.Create(技能强化类型.进阶, mSelectedSkillID));
            }
            else
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.所选技能无效.ToString() + SharedShowStrings.无法进阶.ToString());
            }
        }
        /// <summary>
        /// Builds the same request as OnActiveSkillLevelUp, with the 升级 type and the stored skill
        /// ID.
        /// </summary>
        private void OnPassiveSkillLevelUp()
        {
            if (mSelectedSkillID != -1)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SkillIntensify>.Create(技能强化类型.升级, mSelectedSkillID));
            }
            else
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.所选技能无效.ToString() + SharedShowStrings.无法升级.ToString());
            }
        }

        /// <summary>
        /// Mirrors the two static can-intensify flags onto the tab badges.
        /// </summary>
        public void OnUpdateCanSkillIcon()
        {
            if (SharedPlayerSkillList.CanIntensifyActiveSkill)
                主动升级角标.SetActive(true);
            else
                主动升级角标.SetActive(false);

            if (SharedPlayerSkillList.CanIntensifyPassiveSkill)
                被动升级角标.SetActive(true);
            else
                被动升级角标.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Picks which requirement panel or hint to show for the stored selection and sets the
        /// description level. The active branch checks, in order: the skill was already taken
        /// through 进阶; 进阶 is possible now; 升级 is possible; otherwise 不可升级 is shown.
        /// </summary>
        private void UpdateSelectSkillDesc(bool activeSkill, bool alreadyAdv)
        {
            var player = LocalPlayer.Inst;
            if (player == null)
            {
                return;
            }

            // Cleared first because only the last active branch turns it back on.
            不可升级.SetActive(false);

            if (activeSkill)
            {
                var first = SharedPlayerSkillList.LastSelectedActiveGridIndex.First;
                var second = SharedPlayerSkillList.LastSelectedActiveGridIndex.Second;

                if (alreadyAdv)
                {
                    主动技能升级需求.gameObject.SetActive(false);
                    主动技能进阶需求.gameObject.SetActive(false);
                    未解锁提示.SetActive(false);
                    未进阶提示.SetActive(false);
                    等级已满提示.SetActive(false);
                    已进阶提示.SetActive(true);
                }
                else
                {
                    var skill = SharedPlayerSkillList.Inst;
                    // The description comes from the learned skill's ID when the skill is learned,
                    // and otherwise from the job's table entry for the stored slot and index.
                    var info = skill[first, second];
                    SkillLuaTable.ValDesc desc = null;
                    if (info != null)
                    {
                        desc = SkillLuaTable.Inst[info.ID];
                    }
                    else
                    {
                        desc = SkillLuaTable.Inst[(职业类型)LocalPlayer.Inst.Job, first, second];
                    }

                    if (desc != null)
                    {
                        if (player != null && player.ConsumeInfo != null)
                        {
                            // Applies when AdvNextSkillID is positive and the player has at least
                            // one active skill point. A learned skill then shows the 进阶
                            // requirements at its level, while an unlearned one hides every panel
                            // and hint.
                            if (desc.AdvNextSkillID > 0 && player.ConsumeInfo.ActiveSkillPt > 0)  // 可以进阶
                            {
                                if (info != null)
                                {
                                    主动技能升级需求.gameObject.SetActive(false);
                                    主动技能进阶需求.gameObject.SetActive(true);
                                    主动技能进阶需求.UpdateInfo(player.ConsumeInfo, desc, true, info.Lv);
                                    未解锁提示.SetActive(false);
                                    未进阶提示.SetActive(false);
                                    已进阶提示.SetActive(false);
                                    等级已满提示.SetActive(false);
                                }
                                else
                                {
                                    主动技能升级需求.gameObject.SetActive(false);
                                    主动技能进阶需求.gameObject.SetActive(false);
                                    未解锁提示.SetActive(false);
                                    未进阶提示.SetActive(false);
                                    已进阶提示.SetActive(false);
                                    等级已满提示.SetActive(false);
                                }
                            }
                            else if (desc.CanLevelUp)
                            {
                                bool bCanLevelUp = false;
                                bool bMaxPt = false;
                                if (info != null)  // 可以升级
                                {
                                    // The active level data is read at info.Lv - 1; for example,
                                    // level 3 reads entry 2. A null entry sets bMaxPt, which leads
                                    // to the full-level hint.
                                    var have = desc[info.Lv - 1];
                                    if (have != null)
                                    {
                                        主动技能升级需求.gameObject.SetActive(true);
                                        主动技能进阶需求.gameObject.SetActive(false);
                                        主动技能升级需求.UpdateInfo(player.ConsumeInfo, desc, false, info.Lv);
                                        未解锁提示.SetActive(false);
                                        未进阶提示.SetActive(false);
                                        已进阶提示.SetActive(false);
                                        等级已满提示.SetActive(false);
                                        bCanLevelUp = true;
                                    }
                                    else
                                    {
                                        bMaxPt = true;
                                    }
                                }
                                else
                                {
                                    主动技能升级需求.gameObject.SetActive(false);
                                    主动技能进阶需求.gameObject.SetActive(false);
                                    未解锁提示.SetActive(false);
                                    已进阶提示.SetActive(false);
                                    等级已满提示.SetActive(false);
                                    未进阶提示.SetActive(true);
                                }

                                // Without a 升级 panel, a maxed skill shows 等级已满提示. Otherwise, if
                                // GetAdvPreSkillData has an entry, that entry's 进阶 requirements
                                // are shown at level 0 when it can take 进阶 and points remain. If
                                // there is no such entry, 未解锁提示 is shown.
                                if (!bCanLevelUp)
                                {
                                    主动技能升级需求.gameObject.SetActive(false);
                                    主动技能进阶需求.gameObject.SetActive(false);
                                    if (!bMaxPt)
                                    {
                                        var preDesc = SkillLuaTable.Inst.GetAdvPreSkillData(desc.ID);
                                        if (preDesc != null)
                                        {
                                            未解锁提示.SetActive(false);
                                            未进阶提示.SetActive(false);
                                            已进阶提示.SetActive(false);
                                            if (preDesc.AdvNextSkillID > 0 && player.ConsumeInfo.ActiveSkillPt > 0)  // 可以进阶
                                            {
                                                主动技能进阶需求.gameObject.SetActive(true);
                                                主动技能进阶需求.UpdateInfo(player.ConsumeInfo, preDesc, true, 0);
                                            }
                                        }
                                        else
                                        {
                                            已进阶提示.SetActive(false);
                                            未进阶提示.SetActive(false);
                                            未解锁提示.SetActive(true);
                                        }
                                    }
                                    else
                                    {
                                        未解锁提示.SetActive(false);
                                        未进阶提示.SetActive(false);
                                        已进阶提示.SetActive(false);
                                        等级已满提示.SetActive(true);
                                    }
                                }
                            }
                            else
                            {
                                主动技能升级需求.gameObject.SetActive(false);
                                主动技能进阶需求.gameObject.SetActive(false);
                                未进阶提示.SetActive(false);
                                未解锁提示.SetActive(false);
                                已进阶提示.SetActive(false);
                                等级已满提示.SetActive(false);
                                不可升级.SetActive(true);
                            }
                        }
                        // Unlearned skills use level 0 for both values.
                        var totalLv = info != null ? info.TotalLv : (byte)0;
                        var addLv = info != null ? info.AddLv : (byte)0;
                        主动技能描述.技能ID = desc.ID;

                        // With no levels and a GetAdvPreSkillData entry, the description shows the
                        // levels of the skill one index lower in the same slot; for example, an
                        // unlearned skill at index 1 shows index 0's levels.
                        if (totalLv + addLv <= 0)
                        {
                            var advPreInfo = SkillLuaTable.Inst.GetAdvPreSkillData(desc.ID);
                            if (advPreInfo != null)
                            {
                                var preInfo = skill[first, second - 1];
                                if (preInfo != null)
                                {
                                    主动技能描述.SetLV(preInfo.TotalLv, preInfo.AddLv);
                                }
                                else
                                {
                                    主动技能描述.SetLV(0, 0);
                                }
                            }
                            else
                            {
                                主动技能描述.SetLV(0, 0);
                            }
                        }
                        else
                        {
                            主动技能描述.SetLV(totalLv, addLv);
                        }
                    }
                }
                // Keeps a running preview in step with the newly selected active skill.
                if (mPreviewPlaying)
                {
                    OnUpdatePreView();
                }
            }
            else
            {
                // Selecting a passive skill ends the active preview; the next OnUpdatePreView call
                // creates a new render target with BeginTexture.
                RenderTargetManager.EndTexture(预览渲染图);
                预览渲染图 = null;

                未解锁提示.SetActive(false);
                未进阶提示.SetActive(false);
                等级已满提示.SetActive(false);
                已进阶提示.SetActive(false);
                已进阶提示.SetActive(false);
                不可升级.SetActive(false);
                等级已满提示.SetActive(false);

                var skill = SharedPlayerSkillList.Inst;
                var info = skill[SharedPlayerSkillList.LastSelectedPassiveGridIndex];
                SkillLuaTable.ValDesc desc = null;
                if (info != null)
                {
                    desc = SkillLuaTable.Inst[info.ID];
                }
                else
                {
                    desc = SkillLuaTable.Inst[(职业类型)LocalPlayer.Inst.Job, SharedPlayerSkillList.LastSelectedPassiveGridIndex];
                }

                if (desc != null)
                {
                    bool bCanLevelUp = false;
                    bool bMaxPt = false;
                    // A passive 升级 panel needs a learned skill, loaded ConsumeInfo and CanLevelUp.
                    // In every other case, the skill shows either the unlock hint or, if maxed,
                    // the full-level hint.
                    if (info != null && player != null && player.ConsumeInfo != null && desc.CanLevelUp)
                    {
                        // Passive level data is read at info.Lv itself; for example, level 3 reads
                        // entry 3, and a null entry means the skill is maxed.
                        var have = desc[info.Lv];
                        if (have != null)
                        {
                            被动技能升级需求.gameObject.SetActive(true);
                            被动技能升级需求.UpdateInfo(player.ConsumeInfo, desc, info.Lv);
                            未解锁提示.SetActive(false);
                            bCanLevelUp = true;
                        }
                        else
                        {
                            bMaxPt = true;
                        }
                    }

                    if (!bCanLevelUp)
                    {
                        被动技能升级需求.gameObject.SetActive(false);
                        if (!bMaxPt)
                        {
                            等级已满提示.SetActive(false);
                            未解锁提示.SetActive(true);
                        }
                        else
                        {
                            未解锁提示.SetActive(false);
                            等级已满提示.SetActive(true);
                        }
                    }
                    var totalLv = info != null ? info.TotalLv : (byte)0;
                    var addLv = info != null ? info.AddLv : (byte)0;
                    被动技能描述.技能ID = desc.ID;
                    被动技能描述.SetLV(totalLv, addLv);
                }
            }
        }
        /// <summary>
        /// The preview button is disabled and the spinner is shown before the render target reports
        /// ready; repeat calls return at the first check.
        /// </summary>
        public void OnPlayPreView()
        {
            if (mPreviewPlaying)
                return;

            var button = 预览控制.GetComponentInChildren<UIButton>();
            if (null != button)
                button.isEnabled = false;

            OnUpdatePreView();
            mPreviewPlaying = true;

            // 菊花显示
            预览菊花.gameObject.SetActive(true);
        }
        /// <summary>
        /// Builds the preview parameters from the stored active selection and the player's job. An
        /// existing render target is reused through TextureChangeParams. Otherwise BeginTexture
        /// creates one at the viewport's size, and its ready and destroyed handlers are attached
        /// once for that new target.
        /// </summary>
        private void OnUpdatePreView()
        {
            var first = SharedPlayerSkillList.LastSelectedActiveGridIndex.First;
            var second = SharedPlayerSkillList.LastSelectedActiveGridIndex.Second;

            var skill = SharedPlayerSkillList.Inst;
            var info = skill[first, second];
            SkillLuaTable.ValDesc desc = null;
            if (info != null)
            {
                desc = SkillLuaTable.Inst[info.ID];
            }
            else
            {
                desc = SkillLuaTable.Inst[(职业类型)LocalPlayer.Inst.Job, first, second];
            }

            var totalLv = info != null ? info.TotalLv : (byte)0;

            var player = LocalPlayer.Inst;
            // Job is the index into all five per-job arrays.
            var playerSceneID = 预览场景ID[player.Job];
            var pos = 预览场景坐标[player.Job];
            var offSet = 摄像机跟随坐标偏移[player.Job];
            var size = 渲染视口大小[player.Job];
            var intervel = 技能重播间隔[player.Job];
            if (预览渲染图 != null)
            {
				RenderTargetManager.TextureChangeParams(预览渲染图, (职业类型)player.Job, (short)player.Lvl, desc.ID, totalLv, first, (byte)second, pos, offSet, size, intervel, playerSceneID);
            }
            else
            {
				预览渲染图 = RenderTargetManager.BeginTexture(RTClientType.skill_preview, (职业类型)player.Job, (short)player.Lvl, desc.ID, totalLv, first, (byte)second, pos, offSet, size, intervel, playerSceneID, 主动技能展示视口.width, 主动技能展示视口.height);
                预览渲染图.OnReadyed += OnRenderTextureReadyed;
                预览渲染图.OnDestroyed += OnRenderTextureDestroyed;
            }
        }
        /// <summary>
        /// Puts the rendered texture on the viewport, then runs the control fade-out and the
        /// viewport fade-in side by side.
        /// </summary>
        private void OnRenderTextureReadyed(RenderTargetTexture sender, Texture rt)
        {
            主动技能展示视口.mainTexture = rt;
            StartCoroutine(DoRTCtrlFadeOut());
            StartCoroutine(DoRTFadeIn());
        }
        private void OnRenderTextureDestroyed(RenderTargetTexture sender, Texture rt)
        {
            主动技能展示视口.mainTexture = mPrepareTexture;
        }
        /// <summary>
        /// Each frame subtracts deltaTime divided by the fade time; at 60 fps with a fade time of
        /// 1, that is about 0.0167 per frame, or roughly 60 frames. The last step can undershoot,
        /// so alpha is set to exactly 0 afterwards.
        /// </summary>
        private IEnumerator DoRTCtrlFadeOut()
        {
            while (预览控制.alpha > 0)
            {
                yield return 0;
                预览控制.alpha -= Time.deltaTime / 预览视图淡入时间;
            }
            预览控制.alpha = 0;
        }
        /// <summary>
        /// Mirror of the fade-out: it raises alpha frame by frame and then snaps it to exactly 1 to
        /// remove any overshoot.
        /// </summary>
        private IEnumerator DoRTFadeIn()
        {
            while (主动技能展示视口.alpha < 1f)
            {
                yield return 0;
                主动技能展示视口.alpha += Time.deltaTime / 预览视图淡入时间;
            }
            主动技能展示视口.alpha = 1f;
        }
        #endregion


        /// <summary>
        /// Order matters here: pending default selections from the previous rebuild run first, then
        /// prices, then the skill refresh. A default selection set by the refresh in this call is
        /// applied at the next update.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (null != mDefaultActiveSkill)
            {
                mDefaultActiveSkill.DoSelected();
                mDefaultActiveSkill = null;
            }
            if (null != mDefaultPassiveSkill)
            {
                mDefaultPassiveSkill.DoSelected();
                mDefaultPassiveSkill = null;
            }
            if (mUpdatePrices)
            {
                UpdatePrices();
                mUpdatePrices = false;
            }
            if (mUpdateSkills)
            {
                UpdateSkillList();

                bool bCanUp = false;
                var first = SharedPlayerSkillList.LastSelectedActiveGridIndex.First;
                var second = SharedPlayerSkillList.LastSelectedActiveGridIndex.Second;

                // bCanUp becomes true when the stored index is not 1, the slot is 技能1, 技能2 or 技能3,
                // and the player has learned index 1 of that slot. For example, a selection at
                // (技能2, 0) with (技能2, 1) learned shows the 已进阶提示 branch.
                if (second != 1)
                {
                    if (first == 技能槽位.技能1 ||
                        first == 技能槽位.技能2 || first == 技能槽位.技能3)
                    {
                        var info = AutoSingleT<SharedPlayerSkillList>.Inst[first, 1];
                        if (info != null)
                        {
                            bCanUp = true;
                        }
                    }
                }

                // Passes the active toggle's value, so the passive description is refreshed
                // instead when the passive tab is on.
                UpdateSelectSkillDesc(主动技能页标按钮.value, bCanUp);
                mUpdateSkills = false;
            }
        }
        /// <summary>
        /// Releases any live preview render target before the base teardown runs.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (预览渲染图 != null)
            {
                RenderTargetManager.EndTexture(预览渲染图);
            }
            base.DestroyImpl();
        }
    }
}
