/*
 * Shows one player's profile in a fade panel: a rendered character model, attribute labels,
 * equipment slots, a win count and prize, plus a chat panel and buttons to request a fight,
 * cancel, add a friend, mail, or chat privately. Two fields drive everything. mPlayer is the bound
 * player, and mPlayerInfo holds fetched data about another player. When mPlayerInfo is null, every
 * value is read from LocalPlayer and the shared item bag instead. BindPlayer and SetSourceData
 * fill these fields, DoWaitPlayerInfo polls until they are ready, and UpdatePlayerInfo then
 * refreshes the model, buttons, attributes and prize in one pass. The render texture is created on
 * the first refresh, reused on later ones, and ended in DestroyImpl.
 */
namespace Assets.Script.UIView.PVP
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Assets.Script;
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
    using Assets.Script.UIView.Control;
    using Assets.Script.UIView.Loader;
    using Assets.Script.UIView.Popup;
    using Assets.Script.UIView.Society;
    using Assets.Script.UIView.Template;
    using Scrolling;
    using UnityEngine;

    public class RingRoomView : UISingleViewFadePanel<RingRoomView>
    {
        public Assets.Script.UIView.Template.ChatViewPanel 聊天界面;
        public UIWidget 聊天面板;
        public UnityEngine.GameObject 关闭按钮;
        public UIAnchor 表情锚点;
        public UIButton 加好友按钮;
        public UnityEngine.GameObject 取消打擂;
        public UIButton 取消摆擂按钮;
        public UnityEngine.GameObject 不满足条件;
        public UnityEngine.GameObject 开始打擂;
        public UIButton 开始打擂按钮;
        public UILabelEx 当前经验;
        public UILabelEx 等级;
        public Assets.Script.UIView.Chara.CharacterEquipCellModel[] 装备格;
        public UILabelEx 技能经验;
        public UIButton 发邮件按钮;
        public Assets.Script.UIView.Control.UIImageLabel 战斗力;
        public UIButton 私聊按钮;
        public UILabelEx 需要经验;
        public UILabel 玩家名;
        public UIButton 显示装备按钮;
        public Scrolling.ScrollTableView 参观者表格;
        /// <summary>
        /// Passed to the render manager both when the model texture is created and when its
        /// parameters change.
        /// </summary>
        public float 相机视口大小 = 1f;
        public UITexture 模型背景;
        /// <summary>
        /// Only used when the model texture is first created; later refreshes through
        /// TextureChangeParams do not resend it.
        /// </summary>
        public UnityEngine.Vector3 模型偏移;
        public UITexture 模型展示视口;
        public float 模型旋转角度 = 90f;
        /// <summary>
        /// Null until the first UpdatePlayerInfo and null again after OnRenderTexDestroyed; this
        /// decides whether the next refresh creates a texture or only changes its parameters.
        /// </summary>
        public Assets.Script.Effects.RenderTargert.RenderTargetTexture 模型渲染图;
        public UnityEngine.Vector3 模型缩放比例 = new Vector3(0.5f, 0.5f, 0.5f);
        /// <summary>
        /// The same key is used to load the background in InitView and to release it in
        /// DestroyImpl, so changing it at runtime would release a different texture than was
        /// loaded.
        /// </summary>
        public string 展示背景文件 = "CharacterViewBg.jpg";
        public UILabel 擂主胜场;
        public UISprite 擂主彩金类型;
        public UILabel 擂主彩金数量;
        /// <summary>
        /// Seconds for the model fade-in; at 1 and 60 frames per second the alpha rises by about
        /// 0.0167 each frame, so it takes about 60 frames.
        /// </summary>
        public float 预览视图淡入时间 = 1f;
        /// <summary>
        /// Only used when the model texture is created.
        /// </summary>
        public float 视图缩放比例 = 1f;
        /// <summary>
        /// Set once no player is bound, so UpdateBefore calls OnClose a single time rather than
        /// every frame.
        /// </summary>
        private bool mClosing;
        /// <summary>
        /// Maps each attribute enum value to the label found under this view's game object, built
        /// in InitView and written by UpdateAttribute.
        /// </summary>
        private Dictionary<Enum, UILabel> mDictAttributes;
        /// <summary>
        /// Null here makes UpdateBefore close the view.
        /// </summary>
        private Player mPlayer;
        /// <summary>
        /// Non-null means another player is shown and the social buttons are active; null means the
        /// local player is shown and local data is used.
        /// </summary>
        private OtherPlayerInfo mPlayerInfo;

        public Player Player
        {
            get
            {
                return this.mPlayer;
            }
        }

        /// <summary>
        /// Order matters: the chat subscription made here is removed in OnClose, the attribute
        /// dictionary must exist before any refresh, and the wait coroutine starts last. If a local
        /// player is already bound, it refreshes at once.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // The chat panel is limited to a single channel filter.
            List<频道筛选> chatFilters = new List<频道筛选>
            {
                频道筛选.当前
            };
            this.聊天界面.SetParams(Assets.Script.Text.聊天频道.当前, new Vector2((float)this.聊天面板.width, (float)this.聊天面板.height), new object[] { chatFilters, false });
            EventDelegate.Add(this.聊天界面.表情按钮.onChange, new EventDelegate(new EventDelegate.Callback(this.OnPopEmoticonDialog)));
            // Paired with the removal in OnClose; without it the chat service would keep calling
            // into a panel that has been faded out.
            AutoSingleT<Assets.Script.Shared.SharedChatMessages>.Inst.OnChatOutput += new Assets.Script.Shared.SharedChatMessages.EventHandler(this.聊天界面.OnChatOutput);
            List<Enum> lstKeys = new List<Enum>();
            // Collects every attribute enum value from 名字 up to, but not including, numeric value
            // 29 as keys for the label lookup.
            for (Assets.Script.LuaSupport.LuaDataTable.基本属性类型 t = Assets.Script.LuaSupport.LuaDataTable.基本属性类型.名字; (int)t < 29; t++)
            {
                lstKeys.Add((Enum)t);
            }
            this.mDictAttributes = SharedUIViewData.GenEnumDictValues<UILabel>(base.gameObject, lstKeys, out this.mDictAttributes);
            // Keeps the model viewport invisible until the render texture reports ready and
            // DoRTFadeIn raises the alpha.
            this.模型展示视口.alpha = 0f;
            this.模型展示视口.enabled = true;
            // Matches the viewport width to the UI camera aspect, truncated to an int; for
            // example, a height of 400 with an aspect of 1.5 gives a width of 600.
            this.模型展示视口.width = (int)(模型展示视口.height * SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.aspect);
            UIResourceManager.LoadTexture(this.展示背景文件, new UIResourceManager.TexEventHandler(this.OnImageLoaded));
            // Started by name so ResetPlayerInfo can stop it with StopCoroutine using the same
            // string.
            base.StartCoroutine("DoWaitPlayerInfo");
            return true;
        }

        /// <summary>
        /// Returns false and leaves the texture unused if the background widget no longer exists;
        /// otherwise assigns it and makes it fully visible.
        /// </summary>
        private bool OnImageLoaded(Texture tex)
        {
            if (null == this.模型背景)
            {
                return false;
            }
            this.模型背景.mainTexture = tex;
            this.模型背景.alpha = 1f;
            this.模型背景.enabled = true;
            return true;
        }

        /// <summary>
        /// Polls once per frame until a player is bound. Only for a player other than the local one
        /// does it also wait for mPlayerInfo. If no wait is needed, UpdatePlayerInfo runs within
        /// the StartCoroutine call itself, before any yield.
        /// </summary>
        private IEnumerator DoWaitPlayerInfo()
        {
            while (mPlayer == null)
                yield return 0;
            if (this.mPlayer.ActorID != LocalPlayer.Inst.ActorID)
            {
                while (mPlayerInfo == null)
                    yield return 0;
            }
            this.UpdatePlayerInfo();
        }

        /// <summary>
        /// Requests remote info only when none is held and the player is not the local one;
        /// DoWaitPlayerInfo keeps waiting until mPlayerInfo is set.
        /// </summary>
        public void BindPlayer(Player p)
        {
            this.mPlayer = p;
            if ((this.mPlayer != null) && (this.mPlayerInfo == null) && (p.ActorID != LocalPlayer.Inst.ActorID))
            {
                AutoSingleT<Assets.Script.Shared.SharedPlayerInfo>.Inst.RequestPlayerInfo(p.ActorID);
            }
        }

        /// <summary>
        /// If the incoming info belongs to a different actor than the bound one, the bound player
        /// is replaced by a lookup of that ID. If the lookup yields null, UpdateBefore closes the
        /// view.
        /// </summary>
        public void SetSourceData(OtherPlayerInfo info)
        {
            this.mPlayerInfo = info;
            if ((this.mPlayerInfo != null) && (this.mPlayer != null) && (this.mPlayerInfo.ID != this.mPlayer.ActorID))
            {
                this.mPlayer = AutoSingleT<PlayerManager>.Inst.FindPlayer(this.mPlayerInfo.ID, new object[0]);
            }
        }

        /// <summary>
        /// For another player, drops the held info and requests it again, then restarts the wait so
        /// the view refreshes when new info arrives. For the local player, the restart refreshes
        /// immediately. Nothing happens while no player is bound.
        /// </summary>
        public void ResetPlayerInfo()
        {
            if (this.mPlayer != null)
            {
                if (this.mPlayer.ActorID != LocalPlayer.Inst.ActorID)
                {
                    this.mPlayerInfo = null;
                    AutoSingleT<Assets.Script.Shared.SharedPlayerInfo>.Inst.RequestPlayerInfo(this.mPlayer.ActorID);
                }
                base.StopCoroutine("DoWaitPlayerInfo");
                base.StartCoroutine("DoWaitPlayerInfo");
            }
        }

        /// <summary>
        /// With no player bound, the base update is skipped entirely and the view closes once.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (this.mPlayer == null)
            {
                if (!this.mClosing)
                {
                    this.OnClose();
                }
                this.mClosing = true;
            }
            else
            {
                base.UpdateBefore();
            }
        }

        /// <summary>
        /// Chooses one data source for all values: mPlayerInfo when set, otherwise the local
        /// player. Every label in mDictAttributes is written from that source.
        /// </summary>
        private void UpdateAttribute()
        {
            string name = string.Empty;
            职业类型 job = 职业类型.max;
            int level = 0;
            long exp = 0L;
            int skillExp = 0;
            string title = string.Empty;
            string guide = string.Empty;
            int RingWinNum = 0;
            PlayerCombatInfo playerInfo = null;
            if (null != this.mPlayerInfo)
            {
                name = this.mPlayerInfo.Name;
                level = this.mPlayerInfo.Lv;
                job = this.mPlayerInfo.Job;
                exp = this.mPlayerInfo.Exp;
                skillExp = this.mPlayerInfo.SkillExp;
                guide = this.mPlayerInfo.GuideName;
                playerInfo = this.mPlayerInfo.CombatInfo;
                RingWinNum = this.mPlayerInfo.RingWinNum;
            }
            else
            {
                LocalPlayer player = LocalPlayer.Inst;
                name = player.ActorName;
                level = player.Lvl;
                job = (职业类型)player.Job;
                exp = player.ConsumeInfo.Exp;
                skillExp = player.ConsumeInfo.SkillExp;
                guide = string.Empty;
                playerInfo = player.CombatInfo;
                RingWinNum = player.BaseInfo.RingWinNum;
            }
            this.等级.text = level.ToString();
            // The level-up requirement is looked up by job and level on both paths, but it is only
            // displayed for the local player.
            long maxexp = RoleLuaTable.Inst[(int)job, level].LvlUpNeedExp;
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.名字, name, ref this.mDictAttributes, null);
            // Experience values are hidden with "-" when another player is shown.
            if (null != this.mPlayerInfo)
            {
                this.当前经验.text = "-";
                this.需要经验.text = "-";
                this.技能经验.text = "-";
            }
            else
            {
                this.当前经验.text = exp.ToString();
                this.需要经验.text = maxexp.ToString();
                this.技能经验.text = skillExp.ToString();
            }
            if (!string.IsNullOrEmpty(title))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.称号, title, ref this.mDictAttributes, null);
            }
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.擂台胜场, RingWinNum, ref this.mDictAttributes, null);
            // An empty guild name leaves that label with whatever text it already had.
            if (!string.IsNullOrEmpty(guide))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.帮会, guide, ref this.mDictAttributes, null);
            }
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.生命, playerInfo.MaxHP, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.移动速度, (int)playerInfo.MoveSpeed, ref this.mDictAttributes, null);
            // Attack range rule, repeated below for water, fire and thunder: if the minimum
            // exceeds the maximum, the minimum is shown at both ends (for example, 120 and 80 show
            // as 120 and 120). If both are zero, a single 0 is shown. Otherwise the minimum and
            // maximum are shown.
            if (playerInfo.MinATK > playerInfo.MaxATK)
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.普通攻击, playerInfo.MinATK, playerInfo.MinATK, ref this.mDictAttributes, null);
            }
            else if ((playerInfo.MinATK == 0) && (playerInfo.MaxATK == 0))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.普通攻击, 0, ref this.mDictAttributes, null);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.普通攻击, playerInfo.MinATK, playerInfo.MaxATK, ref this.mDictAttributes, null);
            }
            if (playerInfo.MinWaterATK > playerInfo.MaxWaterATK)
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.水系攻击, playerInfo.MinWaterATK, playerInfo.MinWaterATK, ref this.mDictAttributes, null);
            }
            else if ((playerInfo.MinWaterATK == 0) && (playerInfo.MaxWaterATK == 0))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.水系攻击, 0, ref this.mDictAttributes, null);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.水系攻击, playerInfo.MinWaterATK, playerInfo.MaxWaterATK, ref this.mDictAttributes, null);
            }
            if (playerInfo.MinFireATK > playerInfo.MaxFireATK)
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.火系攻击, playerInfo.MinFireATK, playerInfo.MinFireATK, ref this.mDictAttributes, null);
            }
            else if ((playerInfo.MinFireATK == 0) && (playerInfo.MaxFireATK == 0))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.火系攻击, 0, ref this.mDictAttributes, null);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.火系攻击, playerInfo.MinFireATK, playerInfo.MaxFireATK, ref this.mDictAttributes, null);
            }
            if (playerInfo.MinThundATK > playerInfo.MaxThundATK)
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.雷系攻击, playerInfo.MinThundATK, playerInfo.MinThundATK, ref this.mDictAttributes, null);
            }
            else if ((playerInfo.MinThundATK == 0) && (playerInfo.MaxThundATK == 0))
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.雷系攻击, 0, ref this.mDictAttributes, null);
            }
            else
            {
                SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.雷系攻击, playerInfo.MinThundATK, playerInfo.MaxThundATK, ref this.mDictAttributes, null);
            }
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.普通防御, playerInfo.Defense, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.水系防御, playerInfo.WaterDef, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.火系防御, playerInfo.FireDef, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.雷系防御, playerInfo.ThundDef, ref this.mDictAttributes, null);
            // Rates are stored as fractions and shown as percentages with two decimals; for
            // example, 0.125 becomes "12.50%".
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.减速触发, string.Format("{0}%", (playerInfo.ReduceRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.减速抵抗, string.Format("{0}%", (playerInfo.ReduceResistRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.灼烧触发, string.Format("{0}%", (playerInfo.FiringRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.灼烧抵抗, string.Format("{0}%", (playerInfo.FiringResistRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.致盲触发, string.Format("{0}%", (playerInfo.BlindRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.致盲抵抗, string.Format("{0}%", (playerInfo.BlindResistRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.命中, playerInfo.Hit, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.躲闪, playerInfo.Dodge, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.暴击度, string.Format("{0:F2}%", (float)playerInfo.CritItst * 100f), ref this.mDictAttributes, null);
            double minRate = ConstLuaTable.Inst.SingleValue(ConstName.MIN_CRIT_RATIO);
            double baseValue = ConstLuaTable.Inst.SingleValue(ConstName.CRIT_BASE_PARAM);
            double critLvlFix = ConstLuaTable.Inst.SingleValue(ConstName.CRIT_LEVEL_FIX_PARAM);
            // The crit chance is minRate + CritRank / (base + level² × fix). For example, minRate
            // 0.05, CritRank 300, base 1000, level 10 and fix 2 give 0.05 + 300/1200 = 0.30, shown
            // as "30.00%".
            double chance = minRate + ((double)playerInfo.CritRank) / (baseValue + ((double)level) * ((double)level) * critLvlFix);
            string value = string.Empty;
            // With no flat crit bonus, only the rank and the derived chance are shown; otherwise
            // the bonus is appended, as in "300(30.00%+5.00%)".
            if (playerInfo.Crit == 0.0)
            {
                value = string.Format("{0}({1}%)", playerInfo.CritRank, (chance * 100.0).ToString("f2"));
            }
            else
            {
                value = string.Format("{0}({1}%+{2}%)", playerInfo.CritRank, (chance * 100.0).ToString("f2"), (playerInfo.Crit * 100.0).ToString("f2"));
            }
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.暴击, value, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.吸血率, string.Format("{0}%", (playerInfo.Blood * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            double fatalRatio = ConstLuaTable.Inst.SingleValue(ConstName.MIN_FATAL_RATIO);
            double fatalBase = ConstLuaTable.Inst.SingleValue(ConstName.FATAL_BASE_PARAM);
            double fatalLvlFix = ConstLuaTable.Inst.SingleValue(ConstName.FATAL_LEVEL_FIX_PARAM);
            // Same shape as the crit chance, using the fatal constants and the Fatal rank.
            double ratevalue = fatalRatio + (double)(((double)playerInfo.Fatal) / (fatalBase + ((double)level) * ((double)level) * fatalLvlFix));
            string str26 = string.Format("{0}({1}%)", playerInfo.Fatal, (ratevalue * 100.0).ToString("f2"));
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.致命, str26, ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.击飞率, string.Format("{0}%", (playerInfo.ClobberRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            SharedUIViewData.UpdateAttributeLabel(Assets.Script.LuaSupport.LuaDataTable.基本属性类型.抗击飞率, string.Format("{0}%", (playerInfo.ClobberResistRate * 100.0).ToString("f2")), ref this.mDictAttributes, null);
            // Also written by DoUpdatePlayerInfo, with the same source value.
            this.战斗力.Text = playerInfo.FightValue.ToString();
        }

        /// <summary>
        /// Only works for another player. It checks the friend list by actor ID and sends an invite
        /// when no entry exists, otherwise it pops up an error saying the player is already a
        /// friend.
        /// </summary>
        private void OnAddFirend()
        {
            if (this.mPlayerInfo != null)
            {
                FriendInfo info = AutoSingleT<Assets.Script.Shared.SharedFriendInfo>.Inst[好友类型.好友, mPlayer.ActorID];
                if (info == null)
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_InviteFriend>.Create(new object[] { this.mPlayer.ActorID, this.mPlayerInfo.Name }));
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.错误提示, new object[] { SharedShowStrings.添加好友.ToString(), SharedShowStrings.玩家.ToString() + this.mPlayerInfo.Name + SharedShowStrings.已是你的好友.ToString() });
                }
            }
        }

        /// <summary>
        /// The minimum level comes from the const table and is compared with the local player's
        /// level; when it is met, the mail view opens preset to this player as the recipient.
        /// </summary>
        private void OnSendMail()
        {
            if (this.mPlayerInfo != null)
            {
                int writeMailLevel = ConstLuaTable.Inst.IntValue(ConstName.WRITE_MAIL_LEVEL);
                if (LocalPlayer.Inst.Lvl < writeMailLevel)
                {
                    PopupDialogView.Popup(弹框类型.错误提示, new object[] { SharedShowStrings.等级需要达到.ToString() + writeMailLevel.ToString() + SharedShowStrings.级才能发送邮件.ToString() });
                }
                else
                {
                    MailView view = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面, null);
                    view.OnChangeToSendMail(this.mPlayer.ActorID, this.mPlayerInfo.Name);
                }
            }
        }

        /// <summary>
        /// Opens the chat view and starts a private chat with this player's ID and name, with empty
        /// initial text.
        /// </summary>
        private void OnPrivateChat()
        {
            if (this.mPlayerInfo != null)
            {
                ChatMainView view = SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面, null);
                view.DoPravityChat(this.mPlayer.ActorID, this.mPlayerInfo.Name, string.Empty);
            }
        }

        /// <summary>
        /// Reads from the bound player's BaseInfo rather than mPlayerInfo. The gold prize takes
        /// precedence over the money prize, and when both are zero the prize icon and amount are
        /// hidden.
        /// </summary>
        public void OnUpdateRingInfo()
        {
            if (this.mPlayer != null)
            {
                string chanName = string.Empty;
                PropLuaTable.ValDesc chanDesc = null;
                string chanValue = string.Empty;
                chanName = this.mPlayer.BaseInfo.RingWinNum.ToString();
                if (this.mPlayer.BaseInfo.RingGold > 0)
                {
                    // The icon sprite comes from the prop table entry at a fixed index, one index
                    // per prize kind.
                    chanDesc = PropLuaTable.Inst[100];
                    chanValue = this.mPlayer.BaseInfo.RingGold.ToString();
                }
                else if (this.mPlayer.BaseInfo.RingMoney > 0)
                {
                    chanDesc = PropLuaTable.Inst[0x65];
                    chanValue = this.mPlayer.BaseInfo.RingMoney.ToString();
                }
                this.擂主胜场.text = chanName;
                if (chanDesc == null)
                {
                    this.擂主彩金类型.gameObject.SetActive(false);
                    this.擂主彩金数量.gameObject.SetActive(false);
                }
                else
                {
                    this.擂主彩金类型.gameObject.SetActive(true);
                    this.擂主彩金数量.gameObject.SetActive(true);
                    this.擂主彩金类型.spriteName = chanDesc.Image;
                    this.擂主彩金数量.text = chanValue;
                }
            }
        }

        /// <summary>
        /// Refreshes everything in a fixed order: weapon inlay data for the model, the render
        /// texture, the equipment coroutine, the button states, then attributes and prize info.
        /// Data comes from mPlayerInfo when set, otherwise from the local player and the item bag.
        /// </summary>
        private void UpdatePlayerInfo()
        {
            TwoData<byte, double>[] datas = null;
            if (null != this.mPlayerInfo)
            {
                datas = SharedPlayerInfo.GetWeaponInlayAttr(this.mPlayerInfo[装备物品类型.武器]);
            }
            else
            {
                datas = SharedPlayerInfo.GetWeaponInlayAttr(AutoSingleT<SharedItemBag>.Inst[装备物品类型.武器]);
            }
            // An existing texture only gets new parameters, and a new one is created only when
            // none exists, so the event handlers below are attached once per created texture.
            if (null != this.模型渲染图)
            {
                if (null != this.mPlayerInfo)
                {
                    RenderTargetManager.TextureChangeParams(this.模型渲染图, new object[] { this.mPlayerInfo.Job, this.mPlayerInfo.Lv, 相机视口大小, 模型旋转角度, datas });
                }
                else
                {
                    LocalPlayer player = LocalPlayer.Inst;
                    RenderTargetManager.TextureChangeParams(this.模型渲染图, new object[] { player.Job, player.Lvl, 相机视口大小, 模型旋转角度, datas });
                }
            }
            else
            {
                if (null != this.mPlayerInfo)
                {
                    this.模型渲染图 = RenderTargetManager.BeginTexture(RTClientType.chara_view_model, new object[] { this.mPlayerInfo.Job, this.mPlayerInfo.Lv, 相机视口大小, 视图缩放比例, 模型缩放比例, 模型旋转角度, this.模型展示视口.width, this.模型展示视口.height, this.模型背景.width, this.模型背景.height, 模型偏移, datas });
                }
                else
                {
                    LocalPlayer player = LocalPlayer.Inst;
                    this.模型渲染图 = RenderTargetManager.BeginTexture(RTClientType.chara_view_model, new object[] { player.Job, player.Lvl, 相机视口大小, 视图缩放比例, 模型缩放比例, 模型旋转角度, this.模型展示视口.width, this.模型展示视口.height, this.模型背景.width, this.模型背景.height, 模型偏移, datas });
                }
                this.模型渲染图.OnReadyed += new RenderTargetTexture.EventHandler(this.OnRenderTexReadyed);
                this.模型渲染图.OnDestroyed += new RenderTargetTexture.EventHandler(this.OnRenderTexDestroyed);
            }
            // Stops any running pass first, so only one walk over the equipment slots is active at
            // a time.
            base.StopCoroutine("DoUpdatePlayerInfo");
            base.StartCoroutine("DoUpdatePlayerInfo");
            // Another player gets the fight button and the social buttons; the local player gets
            // the cancel button and the social buttons are disabled.
            if (null != this.mPlayerInfo)
            {
                this.取消摆擂按钮.gameObject.SetActive(false);
                this.开始打擂按钮.gameObject.SetActive(true);
                this.私聊按钮.isEnabled = true;
                this.加好友按钮.isEnabled = true;
                this.发邮件按钮.isEnabled = true;
            }
            else
            {
                this.开始打擂按钮.gameObject.SetActive(false);
                this.取消摆擂按钮.gameObject.SetActive(true);
                this.私聊按钮.isEnabled = false;
                this.加好友按钮.isEnabled = false;
                this.发邮件按钮.isEnabled = false;
            }
            this.UpdateAttribute();
            this.OnUpdateRingInfo();
        }

        /// <summary>
        /// Resets the alpha to 0 before showing the new texture, so each ready event starts a fresh
        /// fade from invisible.
        /// </summary>
        private void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            this.模型展示视口.alpha = 0f;
            this.模型展示视口.mainTexture = rt;
            base.StartCoroutine(this.DoRTFadeIn());
        }

        /// <summary>
        /// Clearing the reference makes the next UpdatePlayerInfo create a texture and attach the
        /// handlers again.
        /// </summary>
        private void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            this.模型渲染图 = null;
            this.模型展示视口.alpha = 0f;
        }

        /// <summary>
        /// Yields before each step, so the first increase happens one frame later; the final
        /// assignment clamps the overshoot, for example from 0.99 + 0.0167.
        /// </summary>
        private IEnumerator DoRTFadeIn()
        {
            while (this.模型展示视口.alpha < 1f)
            {
                yield return 0;
                this.模型展示视口.alpha += Time.deltaTime / this.预览视图淡入时间;
            }
            this.模型展示视口.alpha = 1f;
        }

        /// <summary>
        /// Writes the name, level and power at once, then fills one equipment slot per frame. Each
        /// slot's 类型 selects the item from the other player's info or from the local item bag.
        /// </summary>
        private IEnumerator DoUpdatePlayerInfo()
        {
            LocalPlayer lp = LocalPlayer.Inst;
            SharedItemBag itemBag = AutoSingleT<SharedItemBag>.Inst;
            string n = string.Empty;
            int lv = 0;
            int fv = 0;
            if (null != this.mPlayerInfo)
            {
                n = this.mPlayerInfo.Name;
                lv = this.mPlayerInfo.Lv;
                fv = this.mPlayerInfo.CombatInfo.FightValue;
            }
            else
            {
                n = lp.ActorName;
                lv = lp.Lvl;
                fv = lp.CombatInfo.FightValue;
            }
            // The name is on the first line, and the level followed by the 级 string is on the
            // second.
            this.玩家名.text = string.Format("{0}\n{1}{2}", n, lv, SharedShowStrings.级.ToString());
            this.战斗力.Text = fv.ToString();
            yield return 0;
            int i = 0;
            while (i < this.装备格.Length)
            {
                if (null != this.mPlayerInfo)
                {
                    this.装备格[i].UpdateGrid(this.mPlayerInfo[this.装备格[i].类型]);
                }
                else
                {
                    this.装备格[i].UpdateGrid(itemBag[this.装备格[i].类型]);
                }
                yield return 0;
                i++;
            }
        }

        /// <summary>
        /// Runs on every change of the emoticon toggle: on, it opens the emoticon popup at the
        /// anchor; off, it closes an open emoticon dialog if one exists.
        /// </summary>
        public void OnPopEmoticonDialog()
        {
            if (this.聊天界面.表情按钮.value)
            {
                PopupDialogView.Popup(弹框类型.聊天表情, new object[] { this.表情锚点 });
            }
            else if (null != ChatEmoticonDialog.Inst)
            {
                ChatEmoticonDialog.Inst.OnClose();
            }
        }

        public void AddEmoticon(string emot)
        {
            this.聊天界面.AddEmoticon(emot);
        }

        public void OnEmoticonViewClose()
        {
            this.聊天界面.OnEmoticonViewClose();
        }

        /// <summary>
        /// The removal matches the delegate added in InitView because C# delegate equality compares
        /// target and method. Setting the panel to null makes a repeated close skip this block.
        /// </summary>
        public override void OnClose()
        {
            if (null != this.聊天界面)
            {
                AutoSingleT<Assets.Script.Shared.SharedChatMessages>.Inst.OnChatOutput -= new Assets.Script.Shared.SharedChatMessages.EventHandler(this.聊天界面.OnChatOutput);
                this.聊天界面.FadeOut();
                this.聊天界面 = null;
            }
            base.OnClose();
        }

        public void OnOpenRuleView()
        {
            PopupDialogView.Popup(弹框类型.擂台规则, new object[0]);
        }

        /// <summary>
        /// Does nothing while the local player is already in ring state or no player is bound;
        /// otherwise sends a fight request carrying the bound player's actor ID.
        /// </summary>
        public void OnStartFight()
        {
            if (!LocalPlayer.Inst.InRingState && (this.mPlayer != null))
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_RingFighting>.Create(new object[] { this.mPlayer.ActorID }));
            }
        }

        /// <summary>
        /// The cancel message is sent only when the confirm button is pressed, and the handler
        /// returns true for every button.
        /// </summary>
        public void OnStopRing()
        {
            PopupDialogView.Popup(弹框类型.确认提示, new PopupDialogView.ButtonEventHandler(delegate (弹框按钮 t, object[] ps)
            {
                if (t == 弹框按钮.确认)
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_RingCanceled>.Create(new object[0]));
                }
                return true;
            }), new object[] { SharedShowStrings.取消摆擂.ToString(), SharedShowStrings.确定取消摆擂吗.ToString() + "？" });
        }

        /// <summary>
        /// Ends the model render texture if one exists and releases the background by the same file
        /// key used to load it, checking first that the resource manager instance exists.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (null != this.模型渲染图)
            {
                RenderTargetManager.EndTexture(this.模型渲染图);
            }
            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
                SingletonMBT<UIResourceManager>.Inst.RemoveTexture(this.展示背景文件);
            }
        }
    }
}
