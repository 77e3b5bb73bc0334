/*
 * Builds and maintains the floating header drawn over a scene character: its name, HP and MP bars,
 * level badge, VIP icon, status captions, buff title list and a radar map marker. The static
 * Create factory is the entry point: it asks the scene model for a head panel, attaches this
 * component, records the owner and chooses a layout from the scene type and from whether the
 * character is a monster, NPC or player. Each bar is built right after the matching UpdateHP or
 * UpdateMP call, so the cached now/max values are on hand when the bar's loaded handler fills it.
 * After Create returns, Start caches the transform and starts the radar coroutine, and Update
 * moves the header each frame to the owner's local position raised by the stored head height. The
 * OnUpdate* methods, UpdateVipLv and UpdateDeathState add or remove pieces when state changes;
 * Create also calls three of them for players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Effects;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.Events;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using UnityEngine;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;
using UI图包类型 = Assets.Script.UIHlp.UI图包类型;
using 动态字体类型 = Assets.Script.UIHlp.动态字体类型;
using SharedShowStrings = Assets.Script.Text.SharedShowStrings;
using Assets.Script.Logic.ViewModels;
using Assets.Script.Tools;
using Assets.Script.UIView.Main;
using Assets.Script.U3DGUI;
using 场景类型 = Assets.Script.LuaSupport.LuaDataTable.场景类型;

namespace Assets.Script.UIView.Chara
{
    public class CharacterHeaderView : MonoBehaviour
    {
        /// <summary>
        /// Character the header follows; set once by SetOwner in Create and read by every layout
        /// and radar decision, which cast it to CharacterActor, Monster or Npc by its type.
        /// </summary>
        private ICharacter mCharacter;

        /// <summary>
        /// The owner's CtrlTrans; Update copies its localPosition into the header's localPosition,
        /// which places the header correctly only when both share the same parent space.
        /// </summary>
        private Transform mCacheParent;
        /// <summary>
        /// Set in Start rather than in Create, so Update does nothing until Start has run.
        /// </summary>
        private Transform mCacheTrans;

        private U3DProgressBar mMPProgress;
        private U3DProgressBar mHPProgress;
        private U3DText mNameText;
        private U3DText mLvlLabel;
        private U3DText mAutoFight;
        private U3DText mRingState;
        private U3DText mOfflineWorksState;
        private U3DText mAutoFindWay;
        private U3DSprite mLvBgImage;
        private U3DSprite mRadarFlag;
        private U3DSprite mVipLvIcon;
        /// <summary>
        /// Level kept so a level label built later can use it; in Create the label is built in
        /// OnHpProgLoaded before NowLV is set, so it first shows 0 and the setter then overwrites
        /// its text.
        /// </summary>
        private int mNowLv;

        /// <summary>
        /// Last values passed to UpdateMP and UpdateHP, cached so OnMpProgLoaded and OnHpProgLoaded
        /// can fill a bar that did not exist yet when the values arrived.
        /// </summary>
        private int mMP;
        private int mMaxMP;
        private int mHP;
        private int mMaxHP;

        /// <summary>
        /// Write-only: stores the level and, once a level label exists, refreshes its text.
        /// </summary>
        public int NowLV
        {
            set
            {
                mNowLv = value;
                if (null != mLvlLabel)
                {
                    mLvlLabel.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Head height taken from the enemy, NPC or role table in Create, left at 0 when no table
        /// row is found; Update adds it to the owner's y, and UpdateRadarFlag subtracts it so the
        /// marker sits relative to the owner instead of the header.
        /// </summary>
        private float mHeaderLocalPosY;

        /// <summary>
        /// Runs after Create has returned, so mCharacter and mHeaderLocalPosY are already set when
        /// the radar coroutine reads them.
        /// </summary>
        void Start()
        {
            mCacheTrans = transform;
            StartCoroutine(UpdateRadarFlag());
        }

        /// <summary>
        /// Replaces the VIP icon: any old icon is destroyed first, and a new one is made only for a
        /// positive VIP level, when a level background exists and the scene type is 场景类型.玩家城.
        /// </summary>
        public void UpdateVipLv(int vipLv)
        {
            if (null != mVipLvIcon)
            {
                Object.Destroy(mVipLvIcon.gameObject);
            }
            if (vipLv <= 0 || null == mLvBgImage)
            {
                return;
            }
            InSceneLogicModel model = InSceneLogicModel.Inst;
            if (null == model || model.SceneType != 场景类型.玩家城)
            {
                return;
            }
            mVipLvIcon = U3DSprite.CreateSprite(UI图包类型.vipdengji,
                "sv" + vipLv,
                -1, mLvBgImage.transform);
            mVipLvIcon.Pivot = U3DSprite.Pivot_RightCenter;
            // The right-center pivot puts the icon's right edge just left of the level background;
            // for a ShowWidth of 24, x = -(24 * 0.5 * 0.01) - 0.02 = -0.14 in the background's
            // local space.
            mVipLvIcon.CacheTrans.localPosition = new Vector3(-(mLvBgImage.ShowWidth * 0.5f * 0.01f) - 0.02f,
                0f);
        }

        /// <summary>
        /// Rebuilds the radar marker so it reflects the owner's current Alive flag; the coroutine
        /// destroys the old marker before drawing a new one.
        /// </summary>
        public void UpdateDeathState()
        {
            StartCoroutine(UpdateRadarFlag());
        }

        /// <summary>
        /// Draws the radar marker: it drops any previous marker, waits until
        /// RadarMapRenderTarget.RadarMapRoot exists, then picks an image name, image index and tint
        /// from the owner's type and state.
        /// </summary>
        IEnumerator UpdateRadarFlag()
        {
            if (null != mRadarFlag)
            {
                U3DSprite.DestroySprite(mRadarFlag);
            }
            // Yielding 0 resumes on the next frame, so the loop polls once per frame with no
            // timeout.
            while (null == RadarMapRenderTarget.RadarMapRoot)
            {
                yield return 0;
            }
            string image = string.Empty;
            int imgIdx = -1;
            Color clr = Color.white;
            // A character type with no case here keeps the empty image name and index -1.
            switch (mCharacter.CharaType)
            {
                // A living local player uses 自己 at index 0; dead players of either kind get the
                // gray 传送阵 image at index 7.
                case CharacterType.LcoalPlayer:
                    {
                        CharacterActor ca = mCharacter as CharacterActor;
                        if (ca.Alive)
                        {
                            image = "自己";
                            imgIdx = 0;
                        }
                        else
                        {
                            image = "传送阵";
                            clr = Color.gray;
                            imgIdx = 7;
                        }
                    }
                    break;
                case CharacterType.OtherPlayer:
                    {
                        CharacterActor a = mCharacter as CharacterActor;
                        // Other living players use the 怪物 image (index 2) in 竞技场, 切磋 and 擂台
                        // scenes, and 队友 (index 1) in any other scene.
                        if (a.Alive)
                        {
                            if (null != InSceneLogicModel.Inst && (InSceneLogicModel.Inst.SceneType == 场景类型.竞技场
                                                                   ||
                                                                   InSceneLogicModel.Inst.SceneType == 场景类型.切磋
                                                                   ||
                                                                   InSceneLogicModel.Inst.SceneType == 场景类型.擂台))
                            {
                                image = "怪物";
                                imgIdx = 2;
                            }
                            else
                            {
                                image = "队友";
                                imgIdx = 1;
                            }
                        }
                        else
                        {
                            image = "传送阵";
                            clr = Color.gray;
                            imgIdx = 7;
                        }
                    }
                    break;
                case CharacterType.Monster:
                    {
                        Monster monster = mCharacter as Monster;
                        // Boss status comes from the enemy table's IsBoss flag; a missing row
                        // falls back to the ordinary 怪物 image.
                        EnemyLuaTable.ValDesc data = EnemyLuaTable.Inst[monster.EnemyID];
                        if (data != null && data.IsBoss)
                        {
                            image = "BOSS";
                            imgIdx = 3;
                        }
                        else
                        {
                            image = "怪物";
                            imgIdx = 2;
                        }
                    }
                    break;
                case CharacterType.NPC:
                    image = "NPC";
                    imgIdx = 4;
                    break;
            }
            mRadarFlag = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用,
                image, imgIdx, mCacheTrans, 0, 0, 30);
            // The y offset cancels the header height so the marker sits near the owner's own
            // position: with mHeaderLocalPosY 2.0, a player marker lands at -1.3 and an Npc marker
            // at -1.6, that is 0.7 or 0.4 above the owner while the header is unscaled.
            if (mCharacter is Npc)
                mRadarFlag.transform.localPosition = new Vector3(0f, -mHeaderLocalPosY + 0.4f, 0f);
            else
                mRadarFlag.transform.localPosition = new Vector3(0f, -mHeaderLocalPosY + 0.7f, 0f);
            mRadarFlag.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            mRadarFlag.Pivot = U3DSprite.Pivot_Center;
            mRadarFlag.Color = clr;
            mRadarFlag.gameObject.isStatic = true;
        }

        /// <summary>
        /// Ignores null, so an owner once set is never cleared.
        /// </summary>
        private void SetOwner(ICharacter c)
        {
            if (c != null)
                mCharacter = c;
        }

        /// <summary>
        /// Caches now and max, then fills the bar if it exists: 30 of 120 gives 0.25; with max 0
        /// the bar is full when now is positive and empty otherwise, which avoids dividing by zero.
        /// </summary>
        public void UpdateHP(int now, int max)
        {
            mHP = now;
            mMaxHP = max;
            if (null != mHPProgress)
            {
                if (max == 0)
                {
                    if (now > max) mHPProgress.Value = 1f;
                    else mHPProgress.Value = 0f;
                }
                else mHPProgress.Value = (float)now / (float)max;
            }
        }

        /// <summary>
        /// Same fill rule as UpdateHP, applied to the MP bar and the cached MP values.
        /// </summary>
        public void UpdateMP(int now, int max)
        {
            mMP = now;
            mMaxMP = max;
            if (null != mMPProgress)
            {
                if (max == 0)
                {
                    if (now > max) mMPProgress.Value = 1f;
                    else mMPProgress.Value = 0f;
                }
                else mMPProgress.Value = (float)now / (float)max;
            }
        }

        /// <summary>
        /// Receives the MP bar made in Create, scales it to 0.01 and fills it from the cached
        /// mMP/mMaxMP with the same zero-max rule as UpdateMP.
        /// </summary>
        private void OnMpProgLoaded(U3DProgressBar s)
        {
            mMPProgress = s;
            if (null != mMPProgress)
            {
                mMPProgress.CacheTrans.localScale = new UnityEngine.Vector3(0.01F, 0.01F, 0.01f);
                if (null != mMPProgress)
                {
                    if (mMaxMP == 0)
                    {
                        if (mMP > mMaxMP) mMPProgress.Value = 1f;
                        else mMPProgress.Value = 0f;
                    }
                    else mMPProgress.Value = (float)mMP / (float)mMaxMP;
                }
            }
        }

        /// <summary>
        /// Sets up the HP bar and builds the level badge beside it. Create makes the MP bar first,
        /// so when one exists the HP bar is raised 0.16 to sit above it.
        /// </summary>
        private void OnHpProgLoaded(U3DProgressBar s)
        {
            mHPProgress = s;
            if (null != mHPProgress)
            {
                mHPProgress.BGColor = new Color(1f, 0.77f, 0.77f, 1f);
                float offy = 0;
                if (null != mMPProgress)
                {
                    offy = 0.16f;
                }
                mHPProgress.CacheTrans.localPosition = new Vector3(0f, offy, 0f);
                mHPProgress.CacheTrans.localScale = new UnityEngine.Vector3(0.01F, 0.01F, 0.01f);
                if (mMaxHP == 0)
                {
                    if (mHP > mMaxHP) mHPProgress.Value = 1f;
                    else mHPProgress.Value = 0f;
                }
                else mHPProgress.Value = (float)mHP / (float)mMaxHP;

                // The badge goes left of the bar: offsetX is half the bar width times 100, which
                // AddLvLabel later multiplies by the badge's 0.01 scale.
                mLvlLabel = AddLvLabel(transform, mNowLv.ToString(), -mHPProgress.Size.x * 0.5f * 100f, mCharacter,
                    out mLvBgImage);
            }
        }

        /// <summary>
        /// Shows or removes the auto-fight caption. It is created once and placed just above the
        /// name, at the name's y plus its height times 0.01, so mNameText must already exist when
        /// the caption is shown; draw order is Text3DOrder.me for the local player and
        /// Text3DOrder.player otherwise.
        /// </summary>
        public void OnUpdateAutoFight(bool autoFight)
        {
            if (autoFight)
            {
                if (null == mAutoFight)
                {
                    mAutoFight = U3DText.CreateText(动态字体类型.SIMHEI, 26,
                        SharedShowStrings.托管中 + "...",
                        new Color(1f, 0.27f, 0.94f, 1f), transform,
                        0, 0, 0, mCharacter is LocalPlayer ? Text3DOrder.me : Text3DOrder.player);

                    mAutoFight.transform.localPosition = new Vector3(0f,
                        mNameText.transform.localPosition.y + mNameText.Size.y * 0.01f,
                                    0f);
                }
            }
            else
            {
                if (null != mAutoFight)
                {
                    Object.Destroy(mAutoFight.gameObject);
                    mAutoFight = null;
                }
            }
        }

        /// <summary>
        /// Same caption pattern for the ring wait state, but while no NoFightMainView panel
        /// instance exists nothing happens, not even removal.
        /// </summary>
        public void OnUpdateRingState(bool state)
        {
            if (null == UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                return;
            }
            if (state)
            {
                if (null == mRingState)
                {
                    mRingState = U3DText.CreateText(动态字体类型.SIMHEI, 26,
                        SharedShowStrings.摆擂等待中 + "...",
                        Color.yellow, transform,
                        0, 0, 0,
                        (mCharacter is LocalPlayer ? Text3DOrder.me : Text3DOrder.player));

                    mRingState.transform.localPosition = new Vector3(0f,
                        mNameText.transform.localPosition.y + mNameText.Size.y * 0.01f,
                                    0f);
                }
            }
            else
            {
                if (null != mRingState)
                {
                    Object.Destroy(mRingState.gameObject);
                    mRingState = null;
                }
            }
        }

        /// <summary>
        /// Offline-work caption plus a repeating experience popup: turning it on shows the caption
        /// and schedules OnSimlateGottaExp, and turning it off removes the caption and cancels the
        /// schedule. Like the ring state, it does nothing while no NoFightMainView instance exists.
        /// </summary>
        public void OnUpdateOfflineWorks(bool state)
        {
            if (null == UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                return;
            }
            if (state)
            {
                if (null == mOfflineWorksState)
                {
                    mOfflineWorksState = U3DText.CreateText(动态字体类型.SIMHEI, 26,
                        SharedShowStrings.离线修炼中 + "...",
                        new Color(1f, 0.27f, 0.94f, 1f), transform,
                        0, 0, 0, Text3DOrder.player);

                    mOfflineWorksState.transform.localPosition = new Vector3(0f,
                        mNameText.transform.localPosition.y + mNameText.Size.y * 0.01f,
                                    0f);
                }

                // The owner must be a CharacterActor here, because its ActorID seeds the interval
                // below.
                CharacterActor actor = mCharacter as CharacterActor;

                // Random is reseeded with the actor id hash plus the milliseconds since startup so
                // that different actors get different intervals, and the old seed is put back
                // afterwards so other Random users see an unchanged sequence.
                int oldseed = UnityEngine.Random.seed;
                int mynewseed =
                    actor.ActorID.GetHashCode() + (int)(Time.realtimeSinceStartup * 1000f);

                UnityEngine.Random.seed = mynewseed;
                // The first popup fires at once; later ones repeat every Range(6, 9) + 1, that is
                // 7 to 10 seconds, fixed per call. The method is found by its name string, so
                // renaming OnSimlateGottaExp breaks the schedule.
                InvokeRepeating("OnSimlateGottaExp", 0, UnityEngine.Random.Range(6f, 9f) + 1);
                //回复原来的随机数种子
                UnityEngine.Random.seed = oldseed;
            }
            else
            {
                if (null != mOfflineWorksState)
                {
                    Object.Destroy(mOfflineWorksState.gameObject);
                    mOfflineWorksState = null;
                }
                CancelInvoke("OnSimlateGottaExp");
            }
        }

        /// <summary>
        /// Shows one offline-experience popup over the owner: a tenth of the role table's
        /// OfflineExp for the actor's job and level, rounded up, so 95 gives ceil(9.5) = 10. There
        /// is no popup when the owner is not a CharacterActor or no table row exists.
        /// </summary>
        void OnSimlateGottaExp()
        {
            CharacterActor actor = mCharacter as CharacterActor;
            if (actor == null)
            {
                return;
            }
            RoleLuaTable.ValDesc data = RoleLuaTable.Inst[actor.BaseInfo.Job, actor.BaseInfo.Lv];
            if (data != null)
            {
                long exp = Mathf.CeilToInt(data.OfflineExp / 10.0f);
                EffectEventFactory.Create(事件特效类型.修炼经验冒字, actor, null, null, exp);
            }
        }

        /// <summary>
        /// Auto-pathing caption, only for the local player in 场景类型.玩家城 scenes. While it shows, the
        /// title list under the name moves up from 0.35 to 0.65 to make room, and it moves back
        /// when the caption goes; OnUpdateBuffTitle uses the same two heights when it creates the
        /// list.
        /// </summary>
        public void OnUpdateAutoFindWay(bool auto)
        {
            if (!(mCharacter is LocalPlayer) || null == InSceneLogicModel.Inst ||
                InSceneLogicModel.Inst.SceneType != 场景类型.玩家城)
            {
                return;
            }
            if (auto)
            {
                if (null == mAutoFindWay)
                {
                    mAutoFindWay = U3DText.CreateText(动态字体类型.SIMHEI, 26,
                        SharedShowStrings.自动寻路中 + "...",
                        new Color(1f, 0.27f, 0.94f, 1f), transform,
                        0, 0, 0, mCharacter is LocalPlayer ? Text3DOrder.me : Text3DOrder.player);

                    mAutoFindWay.transform.localPosition = new Vector3(0f,
                        mNameText.transform.localPosition.y + mNameText.Size.y * 0.01f,
                                    0f);

                    if (null != mNameText)
                    {
                        CharacterTitleView titleView = mNameText.GetComponentInChildren<CharacterTitleView>();
                        if (null != titleView)
                        {
                            titleView.transform.localPosition = new Vector3(0f, 0.65f, 0f);
                        }
                    }
                }
            }
            else
            {
                if (null != mAutoFindWay)
                {
                    Object.Destroy(mAutoFindWay.gameObject);
                    mAutoFindWay = null;

                    if (null != mNameText)
                    {
                        CharacterTitleView titleView = mNameText.GetComponentInChildren<CharacterTitleView>();
                        if (null != titleView)
                        {
                            titleView.transform.localPosition = new Vector3(0f, 0.35f, 0f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the name's title list from the buff dictionary, only in 场景类型.玩家城 scenes. Each
        /// buff whose gid has a TitleLuaTable row becomes an entry, in the dictionary's enumeration
        /// order; buffs without a row are skipped.
        /// </summary>
        public void OnUpdateBuffTitle(Dictionary<int, PlayerBufferData> bufList)
        {
            if (null == InSceneLogicModel.Inst || InSceneLogicModel.Inst.SceneType != 场景类型.玩家城)
            {
                return;
            }
            List<TwoData<int, TitleLuaTable.ValDesc>> noOrderList =
                new List<TwoData<int, TitleLuaTable.ValDesc>>();
            foreach (PlayerBufferData buffData in bufList.Values)
            {
                TitleLuaTable.ValDesc titleData = TitleLuaTable.Inst[buffData.gid];
                if (null == titleData)
                {
                    continue;
                }
                noOrderList.Add(new TwoData<int, TitleLuaTable.ValDesc>(buffData.gid,
                    titleData));
            }
            CharacterTitleView view = null;
            if (null != mNameText)
            {
                view = mNameText.GetComponentInChildren<CharacterTitleView>();
            }
            // A view is created only when there are titles, but an existing view is always
            // refreshed below, even with an empty list.
            if (null == view && noOrderList.Count <= 0)
            {
                return;
            }
            if (null == view)
            {
                // The new view is a child of the name text at 0.01 scale, and its height depends
                // on whether the auto-pathing caption is showing.
                view = NGUITools.AddChild<CharacterTitleView>(mNameText.gameObject);
                view.name = "TitleList";
                if (null != mAutoFindWay)
                {
                    view.transform.localPosition = new Vector3(0f, 0.65f, 0f);
                }
                else
                {
                    view.transform.localPosition = new Vector3(0f, 0.35f, 0f);
                }
                view.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }
            view.SetBuffList(noOrderList);
        }

        /// <summary>
        /// 创建头顶名字条
        /// </summary>
        /// <param name="chara"></param>
        /// <returns></returns>
        public static CharacterHeaderView Create(ICharacter chara)
        {
            var model = InSceneLogicModel.Inst;
            // Returns null when there is no character, scene model or NGUI2DRootPanel, or when the
            // character is not an ISceneObject, so callers must handle null.
            if (chara == null || null == model || null == SingletonMBT<NGUI2DRootPanel>.Inst)
            {
                return null;
            }
            ISceneObject so = chara as ISceneObject;
            if (so == null)
            {
                return null;
            }
            string name = string.Empty;
            // NPCs use Npc.Name; every other character is read through IActor.ActorName.
            if (chara.IsNpc)
            {
                Npc npcChara = chara as Npc;
                name = npcChara.Name;
            }
            else
            {
                IActor actor = chara as IActor;
                name = actor.ActorName;
            }
            // The head panel object comes from the scene model with the display name; this
            // component is attached to it and given its owner before any layout work.
            var go = model.AddCharaHeadPanel(name);
            var com = go.AddComponent<CharacterHeaderView>();
            com.SetOwner(chara);
            com.mHeaderLocalPosY = 0f;
            float y = 0f;
            // The scene type picks the layout; it is read from InSceneLogicModel.类型, with
            // Map2DDataViewModel as the fallback source.
            场景类型 type = 场景类型.max;
            if (null != InSceneLogicModel.Inst)
            {
                type = InSceneLogicModel.Inst.类型;
            }
            else
            {
                type = SingletonMBT<Map2DDataViewModel>.Inst.类型;
            }
            // In these scene types the pieces stack upward from y = 0: each bar raises the running
            // y and the name goes at the final y. A monster with MP ends with its name at 0.14 +
            // 0.2 = 0.34, and one without MP at 0.2.
            if (type == 场景类型.副本
                || type == 场景类型.竞技场 || type == 场景类型.切磋
                || type == 场景类型.擂台
                || type == 场景类型.无尽挑战
                || type == 场景类型.天降财神
                )
            {
                if (chara.IsMonster)
                {
                    Monster monster = chara as Monster;
                    var data = EnemyLuaTable.Inst[monster.EnemyID];
                    if (data != null)
                    {
                        com.mHeaderLocalPosY = data.MoveBoxSize.y;
                    }
                    // The MP bar is built only for monsters whose MaxMP is above 0, and before the
                    // HP bar, so that OnHpProgLoaded sees it and lifts the HP bar.
                    if (monster.BaseInfo.MaxMP > 0)
                    {
                        // UpdateMP runs before the bar exists; it only caches the values, which
                        // OnMpProgLoaded then applies.
                        com.UpdateMP(monster.BaseInfo.MP, monster.BaseInfo.MaxMP);
                        var prog1 = U3DProgressBar.CreateProgressBar(UI图包类型.UI_主界面通用, "xuetiao_bg3", "lantiao", 12, 14, com.transform, 0, 0, 0, 0, 0, 0, 5);
                        com.OnMpProgLoaded(prog1);
                        y += 0.14f;
                    }
                    com.UpdateHP(monster.BaseInfo.HP, monster.BaseInfo.MaxHP);
                    var prog = U3DProgressBar.CreateProgressBar(UI图包类型.UI_主界面通用, "xuetiao_bg3", "xuetiao", 12, 13, com.transform, 0, 0, 0, 0, 0, 0, 5);
                    com.OnHpProgLoaded(prog);
                    y += 0.2f;
                    if (data != null)
                    {
                        com.NowLV = data.lvl;
                    }
                    // Boss names are orange-gold and other monster names red.
                    Color clr = Color.white;
                    if (data != null && data.IsBoss)
                    {
                        clr = new Color(1f, 0.69f, 0.04f, 1f);
                    }
                    else
                    {
                        clr = new Color(1f, 0.02f, 0.02f, 1f);
                    }
                    com.mNameText = U3DText.CreateText(动态字体类型.SIMHEI, 22, name, clr, com.transform, 0, 0, 0, Text3DOrder.npc);
                    com.mNameText.transform.localPosition = new Vector3(0f, y, 0f);
                }
                else if (chara.IsNpc)
                {
                    // NPCs get only a name at y 0 and, when the NPC table lists dialogs, the
                    // repeating auto-talk coroutine.
                    Npc npc = chara as Npc;
                    NpcLuaTable.ValDesc npcdata = NpcLuaTable.Inst[npc.NpcID];
                    if (npcdata != null)
                    {
                        com.mHeaderLocalPosY = npcdata.HeadHeight;
                    }
                    com.mNameText = U3DText.CreateText(动态字体类型.SIMHEI, 22, name, Color.white, com.transform, 0, 0, 0, Text3DOrder.npc);
                    com.mNameText.transform.localPosition = new Vector3(0f, y, 0f);
                    y += 0.2f;
                    if (npcdata != null && npcdata.Dialogs != null && npcdata.Dialogs.Length > 0)
                    {
                        com.StartCoroutine(com.DoAutoTalk(npcdata.Dialogs));
                    }
                }
                else
                {
                    // Any other character is handled as a Player: an HP bar, the level badge built
                    // by OnHpProgLoaded, then the name at 0.2.
                    Player pl = chara as Player;
                    RoleLuaTable.ValDesc roleData = RoleLuaTable.Inst[pl.Job, pl.Lvl];
                    if (roleData != null)
                    {
                        com.mHeaderLocalPosY = roleData.MoveBoxSize.y;
                    }
                    com.UpdateHP(pl.BaseInfo.HP, pl.BaseInfo.MaxHP);
                    var prog = U3DProgressBar.CreateProgressBar(UI图包类型.UI_主界面通用, "xuetiao_bg3", "xuetiao", 12, 13, com.transform, 0, 0, 0, 0, 0, 0, 5);
                    com.OnHpProgLoaded(prog);
                    y += 0.2f;
                    com.NowLV = pl.Lvl;
                    //名字颜色
                    Color color = Color.white;
                    // Name colors: green for the local player, red for other players in 竞技场, 切磋
                    // and 擂台, and cyan for other players elsewhere.
                    if (!chara.IsLocalPlayer)
                    {
                        if (type == 场景类型.竞技场
                            || type == 场景类型.切磋
                            || type == 场景类型.擂台)
                        {
                            color = new Color(1f, 0.02f, 0.02f, 1f);
                        }
                        else
                        {
                            color = new Color(0.01f, 0.93f, 0.87f, 1f);
                        }
                    }
                    else
                    {
                        color = new Color(0.02f, 1f, 0.12f, 1f);
                    }

                    com.mNameText = U3DText.CreateText(动态字体类型.SIMHEI, 22, name, color, com.transform, 0, 0, 0, chara is LocalPlayer
                            ? Text3DOrder.me : Text3DOrder.player);
                    com.mNameText.transform.localPosition = new Vector3(0f, y, 0f);
                }
            }
            else if (type == 场景类型.玩家城 && !chara.IsMonster)
            {
                //添加npc的头顶文字
                if (chara.IsNpc)
                {
                    // In 场景类型.玩家城 there are no bars: NPCs get a name and optional auto-talk, and
                    // players get a name with the level badge and VIP icon. Monsters in this scene
                    // type, and every character in scene types not listed, get no name text.
                    Npc npc = chara as Npc;
                    NpcLuaTable.ValDesc npcdata = NpcLuaTable.Inst[npc.NpcID];
                    if (npcdata != null)
                    {
                        com.mHeaderLocalPosY = npcdata.HeadHeight;
                    }
                    com.mNameText = U3DText.CreateText(动态字体类型.SIMHEI, 22, name, Color.white,
                        com.transform, 0, 0, 0, Text3DOrder.npc);
                    com.mNameText.transform.localPosition = new Vector3(0, y,
                                0f);
                    y += 0.2f;
                    if (npcdata != null && npcdata.Dialogs != null && npcdata.Dialogs.Length > 0)
                    {
                        com.StartCoroutine(com.DoAutoTalk(npcdata.Dialogs));
                    }
                }
                else
                {
                    Player pl = chara as Player;
                    RoleLuaTable.ValDesc roleData = RoleLuaTable.Inst[pl.Job, pl.Lvl];
                    if (roleData != null)
                    {
                        com.mHeaderLocalPosY = roleData.MoveBoxSize.y;
                    }
                    //名字颜色
                    Color color = Color.white;
                    if (!chara.IsLocalPlayer)
                    {
                        color = new Color(0.01f, 0.93f, 0.87f, 1f);
                    }
                    else
                    {
                        color = new Color(0.02f, 1f, 0.12f, 1f);
                    }
                    com.mNameText = U3DText.CreateText(动态字体类型.SIMHEI, 22, name, color,
                        com.transform, 0, 0, 0,
                        chara is LocalPlayer ? Text3DOrder.me : Text3DOrder.player);

                    // Here the badge hangs off the name text, so offsetX is half the name width
                    // without the factor of 100 used next to the HP bar.
                    com.mLvlLabel = AddLvLabel(com.mNameText.transform, pl.Lvl.ToString(), -com.mNameText.Size.x * 0.5f,
                        chara,
                        out com.mLvBgImage);
                    // Must follow AddLvLabel, because UpdateVipLv needs mLvBgImage to place the
                    // icon.
                    com.UpdateVipLv(pl.BaseInfo.VipLv);
                }
            }
            // Initial placement: the head height is divided by the owner's world y scale, so 2.0
            // under a 0.5 scale gives 4. Update later overwrites this position each frame with the
            // owner's local position, z -2 and the undivided height.
            com.mCacheParent = so.CtrlTrans;
            Vector3 temp = Vector3.zero;
            temp.y = com.mHeaderLocalPosY / so.CtrlTrans.lossyScale.y;

            temp.z = 1f;
            com.transform.localPosition = temp;
            com.transform.localScale = Vector3.one;
            com.gameObject.layer = 8;
            // Players start with their current auto-fight, ring and offline-work states, so the
            // captions match from creation.
            if (chara is Player)
            {
                com.OnUpdateAutoFight((chara as Player).BaseInfo.AutoFight);
                com.OnUpdateRingState((chara as Player).BaseInfo.InRing);
                com.OnUpdateOfflineWorks((chara as Player).InOfflineWorks);
            }
            return com;
        }

        /// <summary>
        /// Builds the level badge under parent: a gray background at 70% alpha and 0.01 scale, then
        /// white size-20 text. offsetX is in the background's unscaled units, so its x is (offsetX
        /// - ShowWidth) * 0.01; for example offsetX -60 and width 24 give -0.84. The badge sprite
        /// is returned through lvBG.
        /// </summary>
        private static U3DText AddLvLabel(Transform parent, string text, float offsetX, ICharacter chara, out U3DSprite lvBG)
        {
            lvBG = null;
            lvBG = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "等级背景", 11, parent, 24, 22, 0);
            lvBG.Color = new Color(0.83f, 0.83f, 0.83f, 0.7f);
            lvBG.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            lvBG.CacheTrans.localPosition = new Vector3((offsetX - lvBG.ShowWidth) * lvBG.CacheTrans.localScale.x, 0f);
            // Draw order is Text3DOrder.me for the local player, player for other players and npc
            // for everything else.
            Text3DOrder order = Text3DOrder.npc;
            if (chara is Player)
            {
                if (chara is LocalPlayer)
                {
                    order = Text3DOrder.me;
                }
                else
                {
                    order = Text3DOrder.player;
                }
            }
            U3DText lv = U3DText.CreateText(动态字体类型.SIMHEI, 20, text, Color.white, parent, 0, 0, 0, order);
            // The text is shifted right by half the background's scaled width and 0.015 lower,
            // then anchored MiddleCenter.
            lv.CacheTrans.localPosition = new Vector3(lvBG.CacheTrans.localPosition.x + lvBG.ShowWidth * 0.01f * 0.5f,
                 lvBG.CacheTrans.localPosition.y - 0.015f);
            lv.Anchor = TextAnchor.MiddleCenter;
            return lv;
        }

        /// <summary>
        /// Makes an Npc owner speak its dialogs forever: each round waits 60 + Random.Range(0, 30)
        /// seconds, where the int overload gives 60 to 89, then calls OnAutoTalk. It ends only when
        /// the coroutine is stopped or this component's object is destroyed or deactivated.
        /// </summary>
        public IEnumerator DoAutoTalk(string[] dialogs)
        {
            Npc n = mCharacter as Npc;
            while (true)
            {
                float sec = 60 + UnityEngine.Random.Range(0, 30);
                yield return new WaitForSeconds(sec);
                n.OnAutoTalk(dialogs);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Follows the owner each frame: the owner's local position with z forced to -2 and y
            // raised by the head height, so an owner y of 3 and a height of 2 give 5. It is
            // skipped until Start has cached mCacheTrans, and again once the owner transform is
            // gone.
            if (null != mCacheParent && mCacheTrans)
            {
                Vector3 v = mCacheParent.localPosition;
                v.z = -2f;
                v.y += mHeaderLocalPosY;
                mCacheTrans.localPosition = v;
            }
        }

        /// <summary>
        /// Releases the radar marker through U3DSprite.DestroySprite and clears the reference.
        /// </summary>
        void OnDestroy()
        {
            if (null != mRadarFlag)
            {
                U3DSprite.DestroySprite(mRadarFlag);
            }
            mRadarFlag = null;
        }
    }
}
