/*
 * Drives a single on-screen character from game events. It turns movement, jump, attack, hit,
 * HP/MP, buff, death and flight calls into calls on the controller components found on Controller,
 * and into visual effects and popups made through EffectEventFactory. Character data lives in one
 * BaseCharacterInfo whose change event is routed to OnBaseInfoChanged, which pushes level, HP, MP,
 * speed and similar values to the header view, the fighting main view and the controller. Most Do*
 * methods first require LocalPlayer.Inst to exist and be in scene state, and do nothing otherwise.
 * Buffs live in two dictionaries keyed by the buff table's key2 id and are re-sorted whenever
 * their contents change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Controllers;
using UnityEngine;
using Assets.Script.UIView.Chara;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Events;
using Assets.Script.UIView;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.CopyScene;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.Logic.Models;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Main;
using Assets.Script.Objects.Movables;

namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// Subclasses override the type flags (IsPlayer, IsMonster, IsNpc, IsLocalPlayer) and
    /// CharaType. Those flags decide which lua table supplies the model and animation group ids,
    /// and which UI panels get refreshed.
    /// </summary>
    public abstract class CharacterActor : MovableBase, IActor, ICharacter
    {
        /// <summary>
        /// -1 until a skill is set. DoAttackAction writes it, and OnSkillStart reads it back
        /// through the Monster and Player casts to look up the skill row.
        /// </summary>
        protected int mNowSkillID = -1;
        /// <summary>
        /// Starts at 2 and is only stored and returned through NowSkillDir in this class.
        /// </summary>
        protected int mNowSkillDir = 2;

        /// <summary>
        /// -1 means not resolved yet. The ModelID getter treats it as the signal to look the id up
        /// and cache it.
        /// </summary>
        protected int mModelID = -1;

        /// <summary>
        /// Holds the first BaseCharacterInfo ever assigned. Later assignments copy into this same
        /// object, so the change subscription is made once, on one instance.
        /// </summary>
        protected BaseCharacterInfo mBaseInfo = null;

        protected CharacterHeaderView mHeaderView;
        protected NGUIFloatingText mSkillTextView;

        /// <summary>
        /// Fight buffs, keyed by key2 id rather than buff id. DoBufferChanged picks this list when
        /// the buff row's IsFihgt flag is set.
        /// </summary>
        protected Dictionary<int, PlayerBufferData> mFightBufferList = new Dictionary<int, PlayerBufferData>();
        /// <summary>
        /// Non-fight buffs, keyed like the fight list. Only this list is passed to the header's
        /// buff title.
        /// </summary>
        protected Dictionary<int, PlayerBufferData> mBufferList = new Dictionary<int, PlayerBufferData>();

        protected bool mMoving = false;

        protected bool mIsAlive = true;
        
        protected bool mIsRenderTarget = false;
        /// <summary>
        /// 角色是否作为渲染目标
        /// </summary>
        public bool IsRenderTarget
        {
            get { return mIsRenderTarget; }
            set { mIsRenderTarget = value; }
        }

        /// <summary>
        /// 进入的buffers
        /// </summary>
        private int[] mEnterBuffers = null;

        /// <summary>
        /// Buff ids held until CheckEnterBuffers applies them. That method adds each one with zero
        /// timers and then sets this back to null, so they are applied only once.
        /// </summary>
        public int[] EnterBuffers
        {
            get { return mEnterBuffers; }
            set { mEnterBuffers = value; }
        }

        public bool Moving
        {
            get { return mMoving; }
        }

        /// <summary>
        /// The local player and render targets always count as on screen. Any other character is
        /// compared with the local player's position on each axis against the camera's view size in
        /// 3D units, with a slack of 0.2 on x and 0.3 on y. For example, with ScreenTo3DSize.x = 5,
        /// a character 5.3 units to the side is past 5.2 and reports false.
        /// </summary>
        public override bool InScreen
        {
            get 
            {
                //特殊角色渲染
                if (IsRenderTarget)
                    return true;

                var l = LocalPlayer.Inst;
                if (this == l) 
                    return true;

                //目前看不到，就没法比较距离了
                if (l == null || null == l.Controller || null == Controller)
                    return false;

                // If the local player or either controller is missing, the method has already
                // returned false, so both CtrlTrans reads below have controllers behind them.
                Vector2 s = H2DCameraBoundsController.ScreenTo3DSize;
                Vector3 lPos = l.CtrlTrans.position;
                Vector3 mPos = CtrlTrans.position;
                if (Mathf.Abs(lPos.x - mPos.x) > s.x + 0.2f || Mathf.Abs(lPos.y - mPos.y) > s.y + 0.3f)
                    return false;

                return true;
            }
        }

        public Dictionary<int, PlayerBufferData> BufferList
        {
            get { return mBufferList; }
        }

        public BaseCharacterInfo BaseInfo
        {
            get { return mBaseInfo; }
            // On the first assignment while mBaseInfo is null, the given object itself becomes the
            // stored info and OnBaseInfoChanged is subscribed to it. The SetTo call then copies
            // that object onto itself. On every later assignment, SetTo copies the new values into
            // the stored object, so listeners keep watching the same instance.
            set
            {
                if (mBaseInfo == null)
                {
                    mBaseInfo = value;
                    mBaseInfo.OnInfoChanded += OnBaseInfoChanged;
                }

                if (value != null)
                    value.SetTo(mBaseInfo);
            }
        }

        /// <summary>
        /// Reads straight from BaseInfo, so BaseInfo must be assigned before any caller asks for
        /// the id.
        /// </summary>
        public virtual string ActorID
        {
            get { return BaseInfo.actorId; }
        }

        public virtual string ActorName
        {
            get { return BaseInfo.Name; }
        }

        /// <summary>
        /// Defaults to Monster. DoRealDeath and OnRelife compare against LcoalPlayer, so the local
        /// player's subclass must override this.
        /// </summary>
        public virtual CharacterType CharaType
        {
            get { return CharacterType.Monster; }
        }

        public override MovableType MovbType
        {
            get { return MovableType.character; }
        }

        public virtual bool IsLocalPlayer
        {
            get { return false; }
        }

        public virtual bool IsPlayer
        {
            get { return false; }
        }

        public virtual bool IsMonster
        {
            get { return false; }
        }

        public virtual bool IsNpc
        {
            get { return false; }
        }

        public NGUIFloatingText SkillTextView
        {
            set { mSkillTextView = value; }
        }

        /// <summary>
        /// Looked up on every read and never cached. Monsters use the enemy table row for EnemyID,
        /// players use the role row for Job and Lv, and anything else gets -1.
        /// </summary>
        public override int AnimGroupID
        {
            get
            {
                ICharacter c = this;
                int ag = -1;
                if (c.IsMonster)
                {
                    EnemyLuaTable.ValDesc v = EnemyLuaTable.Inst[BaseInfo.EnemyID];
                    ag = v.AnimGroupID;
                }
                else if (c.IsPlayer)
                {
                    RoleLuaTable.ValDesc v = RoleLuaTable.Inst[BaseInfo.Job, BaseInfo.Lv];
                    ag = v.AnimGroupID;
                }

                return ag;
            }
        }

        /// <summary>
        /// The first read resolves the id and caches it in mModelID. The setter can replace it, and
        /// setting -1 forces a new lookup on the next read.
        /// </summary>
        public override int ModelID
        {
            get
            {
                if (mModelID == -1)
                {
                    ICharacter c = this;
                    if (c.IsMonster)
                    {
                        EnemyLuaTable.ValDesc v = EnemyLuaTable.Inst[BaseInfo.EnemyID];
                        mModelID = v.ModelID;
                    }
                    else if (c.IsPlayer)
                    {
                        RoleLuaTable.ValDesc v = RoleLuaTable.Inst[BaseInfo.Job, BaseInfo.Lv];
                        // When no role row exists for the current job and level, BaseInfo itself
                        // is reset to job 0, level 1 and the lookup is repeated. The character
                        // therefore keeps those values afterwards, not only for the model.
                        if (v == null)
                        {
                            BaseInfo.Job = 0;
                            BaseInfo.Lv = 1;
                            v = RoleLuaTable.Inst[BaseInfo.Job, BaseInfo.Lv];
                        }
                        mModelID = v.ModelID;
                    }
                }

                return mModelID;
            }

            set { mModelID = value; }
        }

        /// <summary>
        /// Returns an empty string when the model table has no row for ModelID.
        /// </summary>
        public override string ModelName
        {
            get
            {
                string name = string.Empty;
                var v = ModelLuaTable.Inst[ModelID];
                if (v == null)
                    return string.Empty;
                name = v.ModelName;
                return name;
            }
        }

        public int NowSkillID
        {
            get { return mNowSkillID; }
            set { mNowSkillID = value; }
        }

        public int NowSkillDir
        {
            get { return mNowSkillDir; }
            set { mNowSkillDir = value; }
        }

        /// <summary>
        /// Stored as the inverse of BaseInfo.Death, so setting Alive writes Death on the shared
        /// info object.
        /// </summary>
        public bool Alive
        {
            get { return !BaseInfo.Death; }
            set { BaseInfo.Death = !value; }
        }

        public bool Flying
        {
            get { return BaseInfo.Flying; }
            set { BaseInfo.Flying = value; }
        }

        /// <summary>
        /// Destroys the header and skill-text objects and breaks every running buff effect in both
        /// lists, then runs the base teardown. The buff dictionaries themselves are left filled.
        /// </summary>
        public override bool DestoryController()
        {
            if (null != mHeaderView)
                GameObject.Destroy(mHeaderView.gameObject);
            if (null != mSkillTextView)
                GameObject.Destroy(mSkillTextView.gameObject);
            foreach (var v in mFightBufferList.Values)
            {
                if (null != v.effect)
                    v.effect.Break();
            }
            foreach (var v in mBufferList.Values)
            {
                if (null != v.effect)
                    v.effect.Break();
            }

            return base.DestoryController();
        }

        public virtual void DoChangeEnemy(int emyID)
        {

        }

        /// <summary>
        /// Maps stop, left and right to ForceMoveValue 0, -1 and 1. Any other direction leaves the
        /// current value as it is. The skill text is turned to FaceDirection afterwards so it
        /// follows the new heading.
        /// </summary>
        public virtual void DoMoveAction(ActorMoveDir dir, Vector2 pos2D)
        {
            if (null == Controller)
                return;

            H2DCharacterController cc = Controller.GetComponent<H2DCharacterController>();
            switch (dir)
            {
                case ActorMoveDir.stop:
                    {
                        cc.ForceMoveValue = 0;
                        break;
                    }
                case ActorMoveDir.left:
                    {
                        cc.ForceMoveValue = -1;
                        break;
                    }
                case ActorMoveDir.right:
                    {
                        cc.ForceMoveValue = 1;
                        break;
                    }
            }
            if (null != mSkillTextView)
                mSkillTextView.UpdateFollowDir(FaceDirection);
        }

        /// <summary>
        /// Only characters whose Controller carries an H2DPlayerController react. A second jump
        /// sets ComboWithJumpCount to 1 before OnJumping, and a first jump sets it to 0.
        /// </summary>
        public virtual void DoJumpAction(Vector2 pos, bool secondJump)
        {
            if (null == Controller)
                return;

            var cc = Controller.GetComponent<H2DPlayerController>();
            if (null != cc)
            {
                if (secondJump)
                    cc.ComboWithJumpCount = 1;
                else
                    cc.ComboWithJumpCount = 0;
                cc.OnJumping(false);
            }
        }

        /// <summary>
        /// The facing is taken from the main camera's right or left axis in world space. A normal
        /// attack passes -1 as the skill id to DoAttack. NowSkillID is recorded even when no player
        /// controller is found.
        /// </summary>
        public virtual void DoAttackAction(int skillID, int skillLv, bool faceRight, bool isNormal)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return;

            var cc = Controller.GetComponent<H2DPlayerController>();
            if (null != cc)
            {
                if (faceRight)
                    cc.FaceDirection = Camera.main.transform.TransformDirection(Vector3.right);
                else
                    cc.FaceDirection = Camera.main.transform.TransformDirection(Vector3.left);
                if (isNormal)
                    cc.OperationsController.DoAttack(-1, skillLv);
                else
                    cc.OperationsController.DoAttack(skillID, skillLv);
            }
            NowSkillID = skillID;
        }

        /// <summary>
        /// The enemy or role row and the skill row act as gates: if any is missing, no effect is
        /// made at all. The skill row is found through NowSkillID, while the effects use the
        /// skillID argument. Characters that are neither monster nor player skip the checks and get
        /// the start effect without the name popup.
        /// </summary>
        public void OnSkillStart(int skillID, int skillLv)
        {
            bool isShowName = false;
            if (IsMonster)
            {
                var m = this as Monster;
                var e = EnemyLuaTable.Inst[m.EnemyID];
                if (e == null)
                    return;
                SkillLuaTable.ValDesc d = SkillLuaTable.Inst[m.NowSkillID];
                if (d == null)
                    return;
                isShowName = d.ReleaseShowName;
            }
            else if (IsPlayer || IsLocalPlayer)
            {
                var p = this as Player;
                var r = RoleLuaTable.Inst[p.Job, p.Lvl];
                if (r == null)
                    return;
                SkillLuaTable.ValDesc d = SkillLuaTable.Inst[p.NowSkillID];
                if (d == null)
                    return;
                isShowName = d.ReleaseShowName;
            }

            EffectEventFactory.Create(事件特效类型.开始释放技能特效, this, null, null, skillID);
            if (isShowName)
            {
                EffectEventFactory.Create(事件特效类型.开始释放技能冒字, this, null, null, skillID);
            }
        }

        /// <summary>
        /// Both end effects are made unconditionally, with no scene-state or table check.
        /// </summary>
        public void OnSkillEnded(int skillID)
        {
            EffectEventFactory.Create(事件特效类型.结束释放技能特效, this, null, null, skillID);
            EffectEventFactory.Create(事件特效类型.结束释放技能冒字, this, null, null, skillID);
        }

        /// <summary>
        /// Snaps the Unity CharacterController's local position to pos only when the squared offset
        /// exceeds 0.001, about 0.032 units. The offset is returned either way. For example, a gap
        /// of 0.02 on x gives 0.0004, so the character stays put and (0.02, 0, 0) is returned.
        /// </summary>
        public virtual Vector3 DoForceFixedPos(Vector3 pos)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return Vector3.zero;

            var cc = Controller.GetComponent<CharacterController>();
            Vector3 deltaPos = pos - cc.transform.localPosition;
            if (deltaPos.sqrMagnitude > 0.001f)
                cc.transform.localPosition = pos;

            return deltaPos;
        }

        /// <summary>
        /// Sets the vertical speed on the H2D controller first. The position snap then uses the
        /// Unity CharacterController's transform when one exists, and the H2D controller's
        /// transform otherwise. It returns zero without doing anything when the H2D controller is
        /// missing.
        /// </summary>
        public virtual Vector3 DoForceFixedPos(Vector3 pos, double verticalSpeed, bool sendMsg)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return Vector3.zero;

            var cc = Controller.GetComponent<H2DCharacterController>();
            if (null == cc)
                return Vector3.zero;

            cc.VerticalSpeed = (float)verticalSpeed;

            Vector3 deltaPos = Vector3.zero;
            var pcc = Controller.GetComponent<CharacterController>();

            if (null != pcc)
            {
                deltaPos = pos - pcc.transform.localPosition;
                if (deltaPos.sqrMagnitude > 0.001f)
                    pcc.transform.localPosition = pos;
            }
            else
            {
                deltaPos = pos - cc.transform.localPosition;
                if (deltaPos.sqrMagnitude > 0.001f)
                    cc.transform.localPosition = pos;
            }

            return deltaPos;
        }

        public void DoBeAttacked(Vector3 pos, float hSpeed, float vSpeed, float time, float freeTimer, float r, bool isDirect)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return;

            var cc = Controller.GetComponent<H2DCharacterController>();
            cc.DoBeAttacked(pos, hSpeed, vSpeed, time, freeTimer, r, isDirect);
        }

        /// <summary>
        /// For the local player, the knock-down is recorded as beClobber before the controller
        /// plays it.
        /// </summary>
        public void DoBeClobberd(Vector3 pos, float hSpeed, float vSpeed, float freeTimer)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return;

            if (this is LocalPlayer)
            {
                (this as LocalPlayer).OnRecordBeAttacked(SkillAttackType.beClobber);
            }
            var cc = Controller.GetComponent<H2DCharacterController>();
            cc.DoBeClobberd(pos, hSpeed, vSpeed, freeTimer);
        }

        /// <summary>
        /// The lifesteal particle effect currently playing, if any. A new lifesteal heal breaks it
        /// before starting another, and each effect's OnOvered handler clears this field only if it
        /// still points to that same effect.
        /// </summary>
        private ParticleEventEffect mSuckBloodEffect = null;

        /// <summary>
        /// Writes the new HP first, then picks effects by case: heals split into lifesteal and
        /// plain regen, damage from a buff (buffID &gt; 0) shows DOT visuals, and any other damage
        /// goes through the reflect, fatal, crit and elemental branches. It finally shakes the
        /// camera when the local player dealt a skill hit.
        /// </summary>
        public void DoBeAttackChangedHP(bool fatal, bool crit, bool suckBlood, int changed, int now, bool isAdd, string attacker,
            int w, int f, int t, int skillID, int hwID, int buffID, bool isRej)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return;

            // Assigning HP here goes through BaseInfo, so the header and panel HP refresh comes
            // from OnBaseInfoChanged, not from this method.
            BaseInfo.HP = now;

            if (isAdd)
            {
                if (suckBlood)
                {
                    if (null != mSuckBloodEffect)
                    {
                        mSuckBloodEffect.OnOvered -= (sender => mSuckBloodEffect = null);
                        mSuckBloodEffect.Break();
                    }
                    EffectEventFactory.Create(事件特效类型.吸血特效, this, null, e =>
                    {
                        var effect = e as ParticleEventEffect;
                        if (null == effect)
                            return;
                        mSuckBloodEffect = effect;
                        effect.OnOvered += (sender => { if (mSuckBloodEffect == effect) mSuckBloodEffect = null; });
                    });

                    EffectEventFactory.Create(事件特效类型.吸血冒字, this, null, null, changed, null, w, f, t, skillID, hwID);
                }
                else
                {
                    EffectEventFactory.Create(事件特效类型.回血特效, this, null, null);
                    EffectEventFactory.Create(事件特效类型.回血冒字, this, null, null, changed, null, w, f, t, skillID, hwID);
                }
            }
            else
            {
                if (buffID > 0)
                {
                    EffectEventFactory.Create(事件特效类型.DOT图片字, this, null, null, changed, null, w, f, t, skillID, hwID);
                    EffectEventFactory.Create(事件特效类型.DOT特效, this, null, null, buffID);
                }
                else
                {
                    // The attacker may not be found. It is then passed as null to the hit popups
                    // and cannot trigger the reflect effect or the camera shake.
                    IActor a = CharaActorManager.FindActor(attacker);
                    // With reflected damage, the reflect effect is made on the attacker with this
                    // character as its argument. The local player records beAttack only for damage
                    // that was not reflected.
                    if (isRej)
                    {
                        if (a != null)
                            EffectEventFactory.Create(事件特效类型.被反伤特效, a as CharacterActor, null, null, this);
                    }
                    else if (this is LocalPlayer)
                    {
                        (this as LocalPlayer).OnRecordBeAttacked(SkillAttackType.beAttack);
                    }
                    if (fatal && crit)
                    {
                        // In every hit branch, the hit effect needs a nonzero skill or hwID, while
                        // the damage popup is always shown.
                        if (skillID != 0 || hwID != 0)
                            EffectEventFactory.Create(事件特效类型.致命暴击被击特效, this, null, null, skillID, hwID);
                        EffectEventFactory.Create(事件特效类型.致命暴击被击冒字, this, null, null, changed, a, w, f, t, skillID, hwID);
                    }
                    else if (fatal)
                    {
                        if (skillID != 0 || hwID != 0)
                            EffectEventFactory.Create(事件特效类型.致命被击特效, this, null, null, skillID, hwID);
                        EffectEventFactory.Create(事件特效类型.致命被击冒字, this, null, null, changed, a, w, f, t, skillID, hwID);
                    }
                    else if (crit)
                    {
                        if (skillID != 0 || hwID != 0)
                            EffectEventFactory.Create(事件特效类型.暴击被击特效, this, null, null, skillID, hwID);
                        EffectEventFactory.Create(事件特效类型.暴击被击冒字, this, null, null, changed, a, w, f, t, skillID, hwID);
                    }
                    else
                    {
                        if (skillID != 0 || hwID != 0)
                            EffectEventFactory.Create(事件特效类型.普通被击特效, this, null, null, skillID, hwID);
                        事件特效类型 t2 = 事件特效类型.普通被击冒字;
                        // The largest of w, f and t picks the popup type. A tie between the top
                        // two picks one of them at random. For example, w=5, f=5, t=2 picks 水系伤害冒字
                        // or 火系伤害冒字. w=3, f=1, t=3 picks 水系伤害冒字 or 雷系伤害冒字. When all three are
                        // equal, the first block's w == f branch applies, so 雷系伤害冒字 is never
                        // chosen. With all three at zero or below, 普通被击冒字 stays.
                        if (w > 0 || f > 0 || t > 0)
                        {
                            if (w >= f && w >= t)
                            {
                                if (w > f && w > t)
                                    t2 = 事件特效类型.水系伤害冒字;
                                else if (w == f)
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.水系伤害冒字 : 事件特效类型.火系伤害冒字;
                                else
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.水系伤害冒字 : 事件特效类型.雷系伤害冒字;
                            }
                            else if (f >= w && f >= t)
                            {
                                if (f > w && f > t)
                                    t2 = 事件特效类型.火系伤害冒字;
                                else if (f == w)
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.火系伤害冒字 : 事件特效类型.水系伤害冒字;
                                else
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.火系伤害冒字 : 事件特效类型.雷系伤害冒字;
                            }
                            else if (t >= w && t >= f)
                            {
                                if (t > w && t > f)
                                    t2 = 事件特效类型.雷系伤害冒字;
                                else if (t == w)
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.雷系伤害冒字 : 事件特效类型.水系伤害冒字;
                                else
                                    t2 = UnityEngine.Random.Range(0, 2) == 0 ? 事件特效类型.雷系伤害冒字 : 事件特效类型.火系伤害冒字;
                            }
                        }
                        EffectEventFactory.Create(t2, this, null, null, changed, a, w, f, t, skillID, hwID);
                    }

                    // The shake only happens when the attacker is the local player, skillID is
                    // positive and the shake table has a row for it.
                    if (a == LocalPlayer.Inst && skillID > 0)
                    {
                        SkillShakeLuaTable.ValDesc data = SkillShakeLuaTable.Inst[skillID];
                        if (data != null)
                        {
                            H2DLocalPlayerController.LocalPlayerController.OnCameraShake(data.ShakeLv);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes both dodge effects with no scene-state check.
        /// </summary>
        public void DoDodgedAttack()
        {
            EffectEventFactory.Create(事件特效类型.闪避特效, this, null, null);
            EffectEventFactory.Create(事件特效类型.闪避冒字, this, null, null);
        }

        /// <summary>
        /// Uses the add path of DoBufferChanged, so each id is still filtered by that method's
        /// scene-state and IsShow checks.
        /// </summary>
        protected virtual void CheckEnterBuffers()
        {
            if (EnterBuffers == null)
                return;
            for (int i = 0; i < EnterBuffers.Length; i++)
            {
                DoBufferChanged(EnterBuffers[i], true, 0, 0);
            }
            EnterBuffers = null;
        }

        /// <summary>
        /// Buffs that are absent from the table or have IsShow off are ignored. Entries are grouped
        /// by the row's key2 id, so buffs sharing key2 replace or refresh one another inside the
        /// list chosen by IsFihgt.
        /// </summary>
        public void DoBufferChanged(int buffID, bool isAdd, float timer, float time)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState)
                return;

            var v = BufferLuaTable.Inst[buffID];
            if (v == null || !v.IsShow)
                return;

            int key2Id = v.key2.id;
            int key2Lv = v.key2.lv;

            bool needUpDate = false;

            Dictionary<int, PlayerBufferData> list = null;
            if (v.IsFihgt)
                list = mFightBufferList;
            else
                list = mBufferList;

            if (isAdd)
            {
                PlayerBufferData d = null;
                if (list.ContainsKey(key2Id))
                {
                    d = list[key2Id];
                    // A new timer larger than the stored one, or a higher key2 level, replaces the
                    // entry: the old entry is marked removed, its effect is broken, and a new one
                    // is created below. Otherwise only the timer is overwritten and no re-sort
                    // happens. For example, stored timer 10 at level 1 with a new timer 12 is
                    // replaced, while a new timer 8 just sets the timer to 8.
                    if (timer > d.timer || key2Lv > d.lv)
                    {
                        d.markRemoved = true;
                        if (null != d.effect)
                            d.effect.Break();
                        list.Remove(key2Id);
                        d = null;

                        needUpDate = true;
                    }
                    else
                    {
                        d.timer = timer;
                    }
                }

                if (d == null)
                {
                    // If Get returns null, the key stays absent, but a replacement above still
                    // causes the re-sort and the UI refresh.
                    d = PlayerBufferData.Get(buffID, v, timer, time, this);
                    if (d != null)
                    {
                        list.Add(key2Id, d);
                        needUpDate = true;
                    }
                }
            }
            else
            {
                // The loss effects are made whenever a shown buff is removed, even when no entry
                // with that key2 id is in the list.
                EffectEventFactory.Create(事件特效类型.失去状态特效, this, null, null, buffID);
                EffectEventFactory.Create(事件特效类型.失去状态冒字, this, null, null, buffID);

                if (list.ContainsKey(key2Id))
                {
                    PlayerBufferData d = list[key2Id];
                    d.markRemoved = true;
                    if (null != d.effect)
                        d.effect.Break();
                    list.Remove(key2Id);
                    needUpDate = true;
                }
            }

            if (needUpDate)
            {
                // Sorts clearable buffs before non-clearable ones, and by ascending timer within
                // each group. The dictionary is then cleared and re-filled in that order.
                List<KeyValuePair<int, PlayerBufferData>> sortList = new List<KeyValuePair<int, PlayerBufferData>>(list);
                sortList.Sort((v1, v2) =>
                {
                    if (v1.Value.canClear && !v2.Value.canClear)
                        return -1;
                    else if (v2.Value.canClear && !v1.Value.canClear)
                        return 1;
                    else
                    {
                        if (v1.Value.timer < v2.Value.timer)
                            return -1;
                        else if (v2.Value.timer < v1.Value.timer)
                            return 1;
                        else
                            return 0;
                    }
                });
                list.Clear();
                for (int i = 0; i < sortList.Count; i++)
                {
                    list.Add(sortList[i].Key, sortList[i].Value);
                }

                // Only the local player refreshes the main views and the buff list dialog, and
                // only those that currently exist.
                if (this is LocalPlayer)
                {
                    if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                        UISingleViewFadePanel<FightingMainView>.Inst.OnUpdateBuff();
                    if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateBuff();
                    if (null != BufferListDialog.Inst)
                        BufferListDialog.Inst.OnRefushUI();
                }

                // The header buff title shows only the non-fight list, and only for Player
                // instances.
                if ((this as Player) != null && null != mHeaderView && !v.IsFihgt)
                    mHeaderView.OnUpdateBuffTitle(list);
            }
        }

        /// <summary>
        /// Both dictionaries are keyed by key2 id, so the argument is matched against key2 ids, not
        /// the raw buff id.
        /// </summary>
        public bool HasSameBuff(int buffID)
        {
            if (mBufferList.ContainsKey(buffID))
                return true;
            if (mFightBufferList.ContainsKey(buffID))
                return true;
            return false;
        }

        /// <summary>
        /// Sets the H2D controller's horizontal speed scale directly. The base run speed comes
        /// separately, from the 移动速度 change in OnBaseInfoChanged.
        /// </summary>
        public void DoChangedMoveSpeed(float spd)
        {
            if (LocalPlayer.Inst == null || !LocalPlayer.Inst.InSceneState || null == Controller)
                return;

            var cc = Controller.GetComponent<H2DCharacterController>();
            cc.SpeedScaleX = spd;
        }

        /// <summary>
        /// Both HP and max HP go to BaseInfo, whose change event then drives the header and panel
        /// updates.
        /// </summary>
        public void DoChangedHP(int hp, int maxHp)
        {
            BaseInfo.ChangeHP(hp, maxHp);
        }

        public void DoChangedMP(int mp, int maxMp)
        {
            BaseInfo.ChangeMP(mp, maxMp);
        }

        /// <summary>
        /// For the local player in scene types other than the five listed, the death count is
        /// stored and the revive popup opens. The popup is skipped if the death dialog or either
        /// item-assigning view is already open. In 竞技场 a kill line is added, with both names
        /// wrapped in NGUI [00ff00]…[-] colour tags. OnDeath runs in every case.
        /// </summary>
        public void DoRealDeath(int times, int timer, string killer)
        {
            if (CharaType == CharacterType.LcoalPlayer)
            {
                if (InSceneLogicModel.Inst.SceneType != 场景类型.竞技场
                    && InSceneLogicModel.Inst.SceneType != 场景类型.切磋
                    && InSceneLogicModel.Inst.SceneType != 场景类型.擂台
                    && InSceneLogicModel.Inst.SceneType != 场景类型.天降财神
                    && InSceneLogicModel.Inst.SceneType != 场景类型.无尽挑战
                    )
                {
                    SharedRichNumberText.DeathNumber = times;
                    if (null == DeathPopupDialog.Inst 
                        && null == UISingleViewFadePanel<ItemAssigningLeaderView>.Inst 
                        && null == UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst )
                        PopupDialogView.Popup(弹框类型.死亡复活, times, timer);
                }
            }
            if (InSceneLogicModel.Inst.SceneType == 场景类型.竞技场)
            {
                string str = string.Empty;
                str = "[00ff00]" + killer + "[-]" + SharedShowStrings.击杀了.ToString() + "[00ff00]" + ActorName + "[-]";
                AutoSingleT<IntroTextManager>.Inst.AddLeftIntro(str);
            }
            OnDeath();
        }

        /// <summary>
        /// Setting Alive to false writes BaseInfo.Death, which raises 是否死亡 and refreshes the
        /// header's death state.
        /// </summary>
        public virtual void OnDeath()
        {
            EffectEventFactory.Create(事件特效类型.死亡特效, this, null, null);
            EffectEventFactory.Create(事件特效类型.死亡冒字, this, null, null);
            Alive = false;
        }

        /// <summary>
        /// Reviving also closes an open death dialog, but only for the local player.
        /// </summary>
        public void OnRelife()
        {
            EffectEventFactory.Create(事件特效类型.复活特效, this, null, null);
            EffectEventFactory.Create(事件特效类型.复活冒字, this, null, null);
            Alive = true;

            if (CharaType == CharacterType.LcoalPlayer && null != DeathPopupDialog.Inst)
                DeathPopupDialog.Inst.OnClose();
        }

        /// <summary>
        /// Acts only when the flag really changes. Switching flight off stops flying on the H2D
        /// controller, while switching it on only sets the flag.
        /// </summary>
        public void DoSwitchFlying(bool isFly)
        {
            bool oldStat = Flying;
            Flying = isFly;
            if (Flying != oldStat)
            {
                if (!Flying)
                {
                    var cc = Controller.GetComponent<H2DCharacterController>();
                    if (null == cc)
                        return;
                    cc.DoStopFlying();
                }
            }
        }

        /// <summary>
        /// Ignored unless the character is flying. It snaps to pos with zero vertical speed, then
        /// starts the flying move toward dstPos.
        /// </summary>
        public void DoFlyingMove(Vector3 pos, Vector3 dstPos)
        {
            if (!Flying)
                return;

            var cc = Controller.GetComponent<H2DCharacterController>();
            if (null == cc)
                return;
            DoForceFixedPos(pos, 0, false);
            cc.DoFlyingMoveTo(dstPos);
        }

        /// <summary>
        /// The snap comes before the switch, so the character leaves flight from the given
        /// position.
        /// </summary>
        public void DoStopFlyingMove(Vector3 pos)
        {
            DoForceFixedPos(pos, 0, false);
            DoSwitchFlying(false);
        }

        public void DoGotoPoint(Vector3 pos)
        {
            var cc = Controller.GetComponent<H2DCharacterController>();
            if (null == cc)
                return;
            cc.OnGotoPoint(pos);
        }

        /// <summary>
        /// The base class reports no state. Subclasses override this.
        /// </summary>
        public virtual bool InState(ActorState st)
        {
            return false;
        }

        /// <summary>
        /// Reduces the weapon attributes to one value per element by taking the largest of the min
        /// and max attack entries. For example, 最小水攻 20 and 最大水攻 35 give 35. Values start at 0, so
        /// negative entries never count.
        /// </summary>
        public void UpdateWeaponEffect()
        {
            if (null == Controller)
                return;

            TwoData<byte, double>[] datas = null;
            double watAck = 0, fAck = 0, eleAck = 0;
            datas = BaseInfo.weaponBaseAttrs.ToArray();
            if (datas != null)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    switch ((属性项类型)datas[i].First)
                    {
                        case 属性项类型.最小水攻:
                        case 属性项类型.最大水攻:
                            {
                                if (watAck < datas[i].Second)
                                    watAck = datas[i].Second;
                                break;
                            }
                        case 属性项类型.最小火攻:
                        case 属性项类型.最大火攻:
                            {
                                if (fAck < datas[i].Second)
                                    fAck = datas[i].Second;
                                break;
                            }
                        case 属性项类型.最小雷攻:
                        case 属性项类型.最大雷攻:
                            {
                                if (eleAck < datas[i].Second)
                                    eleAck = datas[i].Second;
                                break;
                            }
                    }
                }
            }

            // Jobs outside the three listed map to an empty job string. Only players and the local
            // player pass the values on to the player controller.
            var playerCtrl = Controller.GetComponentInChildren<H2DPlayerController>();
            if (IsPlayer || IsLocalPlayer)
            {
                string job = string.Empty;
                switch ((职业类型)BaseInfo.Job)
                {
                    case 职业类型.孙悟空:
                        {
                            job = SharedShowStrings.孙悟空.ToString();
                            break;
                        }
                    case 职业类型.猪八戒:
                        {
                            job = SharedShowStrings.猪八戒.ToString();
                            break;
                        }
                    case 职业类型.嫦娥:
                        {
                            job = SharedShowStrings.嫦娥.ToString();
                            break;
                        }
                }

                playerCtrl.OnUpdateWeaponEffect(job, watAck, fAck, eleAck);
            }
        }

        /// <summary>
        /// o and n are the old and new values, boxed. Level and HP/MP are cast to int, move speed
        /// to double and 托管中 to bool, so the info object must raise them with those types.
        /// </summary>
        protected virtual void OnBaseInfoChanged(属性项类型 t, object o, object n)
        {
            switch (t)
            {
                case 属性项类型.名字:
                case 属性项类型.职业:
                case 属性项类型.怪物ID:
                    break;
                case 属性项类型.等级:
                    {
                        int v = (int)n;
                        if (null != mHeaderView)
                            mHeaderView.NowLV = v;

                        if (null != Controller)
                        {
                            int oldLv = (int)o;

                            // A missing H2D controller returns from the whole method. The level-up
                            // panel refresh and the local player's OnLevelChanged below are then
                            // skipped.
                            H2DCharacterController cc = Controller.GetComponent<H2DCharacterController>();
                            if (null == cc)
                                return;
                            cc.StartCoroutine(cc.DoLevelUp(oldLv, v));
                        }

                        if (this is Player)
                        {
                            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                                UISingleViewFadePanel<FightingMainView>.Inst.OnUpdatePlayersLv(ActorID, v);
                            if (this is LocalPlayer)
                                (this as LocalPlayer).OnLevelChanged((int)o, (int)n);
                        }
                        break;
                    }
                // 当前生命 is the new current HP and is shown against MaxHP. 生命 below is the new max
                // and is shown with the current HP. The MP cases follow the same pattern.
                case 属性项类型.当前生命:
                    {
                        int v = (int)n;
                        if (null != mHeaderView)
                            mHeaderView.UpdateHP(v, BaseInfo.MaxHP);
                        if (this is Player)
                        {
                            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                                UISingleViewFadePanel<FightingMainView>.Inst.OnUpdatePlayersHP(ActorID, (int)o, v, BaseInfo.MaxHP);
                        }

                        break;
                    }
                case 属性项类型.生命:
                    {
                        int v = (int)n;
                        if (null != mHeaderView)
                            mHeaderView.UpdateHP(BaseInfo.HP, v);
                        if (this is Player)
                        {
                            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                                UISingleViewFadePanel<FightingMainView>.Inst.OnUpdatePlayersHP(ActorID, (int)o, BaseInfo.HP, v);
                        }
                        break;
                    }
                case 属性项类型.当前气力:
                    {
                        int v = (int)n;
                        if (null != mHeaderView)
                            mHeaderView.UpdateMP(v, BaseInfo.MaxMP);
                        break;
                    }
                case 属性项类型.气力:
                    {
                        int v = (int)n;
                        if (null != mHeaderView)
                            mHeaderView.UpdateMP(BaseInfo.MP, v);
                        break;
                    }
                case 属性项类型.坐标X:
                case 属性项类型.坐标Y:
                    break;
                // The value arrives in pixel units and is converted to Unity units. It is stored
                // as both the run speed and the original speed.
                case 属性项类型.移动速度:
                    {
                        if (null != Controller)
                        {
                            var cc = Controller.GetComponent<H2DCharacterController>();
                            if (null != cc)
                            {
                                cc.跑动速度 = (float)SharedGlobalParams.PixelUnit2U3D((double)n);
                                cc.原始移动速度 = cc.跑动速度;
                            }
                        }
                        break;
                    }
                case 属性项类型.总伤害:
                    {
                        if(this is Player)
                        {
                            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                                UISingleViewFadePanel<FightingMainView>.Inst.OnUpdatePlayersInfo();
                        }
                        break;
                    }
                case 属性项类型.托管中:
                    {
                        if(this is Player)
                        {
                            bool v = (bool)n;
                            if (this is LocalPlayer)
                            {
                                if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                                    UISingleViewFadePanel<FightingMainView>.Inst.OnUpdateAutoFught(v);
                            }
                            if(null != mHeaderView)
                                mHeaderView.OnUpdateAutoFight(v);
                        }
                        break;
                    }
                case 属性项类型.武器镶嵌属性:
                    {
                        UpdateWeaponEffect();
                        break;
                    }
                case 属性项类型.是否死亡:
                    {
                        if (null != mHeaderView)
                            mHeaderView.UpdateDeathState();
                        break;
                    }
            }
        }
    }
}
