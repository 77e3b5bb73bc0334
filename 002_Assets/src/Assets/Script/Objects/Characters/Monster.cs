/*
 * Represents monsters sent by the server and builds their Unity scene objects, while
 * MonsterManager keeps the live monsters keyed by actor ID string. Enter-scene messages create
 * Monster entries from BaseCharacterInfo or refresh existing ones, and leave-scene messages remove
 * them. BuildController reads the monster's row from EnemyLuaTable and its model row from
 * ModelLuaTable, loads an H2DPlayerController prefab, sizes its collision capsule, adds a ground
 * shadow and copies the movement values onto the controller. The controller's destroy event is
 * subscribed while building and unsubscribed in OnDestoryImpl, and OnControllerDestory drops the
 * Controller reference when that object is destroyed.
 */
using Assets.Script.Controllers;
using Assets.Script.Effects;
using Assets.Script.Loader;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.U3DGUI;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chara;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// 怪物类
    /// </summary>
    public class Monster : CharacterActor, ICharacter, IMonster, IAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Monster() { }

        public Monster(BaseCharacterInfo info)
        {
            // All per-monster data, such as EnemyID, HP, level, position and move speed, is read
            // from and written to this shared info object, so replacing it changes every one of
            // these values at once.
            BaseInfo = info;
        }

        public override CharacterType CharaType
        {
            get { return CharacterType.Monster; }
        }

        public override bool IsMonster
        {
            get { return true; }
        }
        // 怪物ID
        public int EnemyID
        {
            get { return BaseInfo.EnemyID; }
        }
        // 怪物生命值
        #region IMonster
        public virtual int HP
        {
            get { return BaseInfo.HP; }
            set
            {
                BaseInfo.HP = value;
            }
        }

        public bool IsMan
        {
            get
            {
                // A missing EnemyLuaTable row gives false rather than an error.
                var valDesc = EnemyLuaTable.Inst[BaseInfo.EnemyID];
                if (null == valDesc)
                {
                    return false;
                }
                return valDesc.IsMan;
            }
        }

        public int Lvl { get { return BaseInfo.Lv; } }
        /// <summary>
        /// 创建生物的Unity对象
        /// </summary>
        /// <returns>是否创建成功</returns>
        public override bool BuildController()
        {
            // 生成该角色和它的光影、父类状态栏
            Vector3 pos = BaseInfo.Pos;

            // When rebuilding, the current local position is saved into BaseInfo.Pos before the
            // old controller is destroyed, so the new model appears where the old one stood.
            if (null != Controller)
            {
                pos = CtrlTrans.localPosition;
                BaseInfo.Pos = pos;

                DestoryController();
            }

            // There is no model row for ModelID, so nothing is loaded and the build fails before
            // any object exists.
            var modeldesc = ModelLuaTable.Inst[ModelID];
            if (null == modeldesc)
            {
                return false;
            }

            var mgr = ModelResourceManager.FindManager();
            var ctrller = mgr.LoadCharaModel<H2DPlayerController>(modeldesc.PrefabModelName, ModelName,
                modeldesc.Scale, this, false);
            if (null == ctrller)
            {
                return false;
            }

            // Controller and mCtrlTrans are set before the EnemyLuaTable lookup, so CtrlTrans is
            // already valid for the placement steps that follow.
            Controller = ctrller.gameObject;
            mCtrlTrans = Controller.transform;
            var valDesc = EnemyLuaTable.Inst[EnemyID];
            if (null == valDesc)
            {
                Debug.LogError("创建怪物失败, 未知的怪物ID：" + EnemyID);
                return false;
            }

            // Lets OnControllerDestory clear Controller when this GameObject is destroyed;
            // OnDestoryImpl removes the handler again.
            ctrller.OnControllerDestroy += OnControllerDestory;
            Controller.name = ActorName;
            CtrlTrans.localPosition = pos;
            CtrlTrans.localScale = new Vector3(2, 2, 2);
            // 创建Chara共用的组件
            var cbox = ctrller.GetComponent<CharacterController>();
            if (null == cbox)
            {
                cbox = Controller.AddComponent<CharacterController>();
            }

            // The capsule is half of MoveBoxSize: for MoveBoxSize (2, 4), sz is (1, 2), so radius
            // is 0.5 and height is 2.
            var sz = valDesc.MoveBoxSize / 2;
            cbox.radius = sz.x / 2;
            cbox.height = sz.y;
            // Raises the capsule by half its height, plus a tiny extra, so its bottom sits at the
            // model's pivot; with height 2 the center y goes up by 1.0001.
            cbox.center = new Vector3(cbox.center.x, cbox.center.y + cbox.height / 2f + 0.0001f, cbox.center.z);
            ctrller.生物移动碰撞宽度 = valDesc.MoveBoxSize.x;
            // 创建光影
            CharacterGroundShadow shadow = null;
            // Boss and elite monsters get an effect loaded asynchronously with ctrller passed
            // through to OnShadowEffectLoaded; only the plain case builds a shadow now, so shadow
            // stays null in the first two branches.
            if (valDesc.IsBoss)
            {
                EffectResourceManager.OnLoadEffect("boss脚下光圈", OnShadowEffectLoaded, ctrller);
            }
            else if (valDesc.IsCream)
            {
                EffectResourceManager.OnLoadEffect("精英脚下光圈", OnShadowEffectLoaded, ctrller);
            }
            else
            {
                // The plain shadow is a sprite parented under CtrlTrans, shrunk to 0.01 scale and
                // pushed 1 unit along local z.
                var sprite = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "Shadow(107X40)", 10, CtrlTrans);

                sprite.Pivot = U3DSprite.Pivot_Center;

                shadow = sprite.gameObject.AddComponent<CharacterGroundShadow>();
                shadow.CacheTrans = shadow.transform;
                shadow.图片 = sprite;
                shadow.CacheTrans.localPosition = new Vector3(0, 0, 1);
                shadow.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                shadow.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
            }

            if (null != shadow)
            {
                shadow.gameObject.isStatic = true;
                shadow.所属生物 = ctrller;
            }
            ctrller.重力 = valDesc.Gravity;
            // MoveSpeed is given in pixel units and converted to Unity units; the same value is
            // also kept as the original speed.
            ctrller.跑动速度 = (float)SharedGlobalParams.PixelUnit2U3D(BaseInfo.MoveSpeed);
            ctrller.原始移动速度 = ctrller.跑动速度;
            ctrller.跳跃高度 = valDesc.JumpHeight;
            // The header view is created only after a successful build, and CheckEnterBuffers runs
            // last, once the controller is fully set up.
            mHeaderView = CharacterHeaderView.Create(this);
            CheckEnterBuffers();
            return true;
        }

        private void OnShadowEffectLoaded(GameObject loaded, params object[] ps)
        {
            if (null == loaded)
            {
                return;
            }

            // The monster lost its controller while the effect was loading, so the loaded object
            // is destroyed instead of being left orphaned.
            if (null == Controller)
            {
                if (null != loaded)
                {
                    Object.Destroy(loaded);
                }
                return;
            }

            // ps[0] is the controller that BuildController passed to OnLoadEffect.
            var ctrller = ps[0] as H2DPlayerController;
            Transform effecttram = loaded.transform;
            if (null != effecttram)
            {
                // A copy of the loaded effect is wrapped in a new static "Shadow" object under
                // CtrlTrans, keeping the effect's own local transform inside the wrapper.
                var go = new GameObject("Shadow");
                go.isStatic = true;
                var shadow = go.AddComponent<CharacterGroundShadow>();
                shadow.CacheTrans = shadow.transform;
                shadow.序列帧 = Object.Instantiate(effecttram.gameObject) as GameObject;
                shadow.序列帧.SetActive(true);
                Transform trams = shadow.序列帧.transform;
                trams.parent = shadow.CacheTrans;
                trams.localPosition = effecttram.localPosition;
                trams.localScale = effecttram.localScale;
                trams.localRotation = effecttram.localRotation;
                shadow.CacheTrans.parent = CtrlTrans;
                shadow.CacheTrans.localPosition = Vector3.zero;
                shadow.CacheTrans.localScale = Vector3.one;
                shadow.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
                shadow.所属生物 = ctrller;
            }
        }

        public override int FaceDirection
        {
            get
            {
                var ctrller = Controller.GetComponent<H2DCharacterController>();
                var rig = Camera.main.transform.TransformDirection(Vector3.right);
                // Gives 1 when the controller faces the camera's right direction and -1 otherwise.
                return ctrller.FaceDirection == rig ? 1 : -1;
            }
        }

        /// <summary>
        /// 移动到某坐标点
        /// </summary>
        /// <param name="pts"> 目标点信息 </param>
        /// <returns> 是否移动成功 </returns>
        public bool DoMoveToPoint(MoveToPoint[] pts)
        {
            return true;
        }

        /// <summary>
        /// 切换怪物类型
        /// </summary>
        /// <param name="emyID"> 怪物ID </param>
        public override void DoChangeEnemy(int emyID)
        {
            BaseInfo.EnemyID = emyID;
            // BuildController looks up ModelID in ModelLuaTable, so ModelID is reset before the
            // rebuild; the rebuild keeps the current position.
            ModelID = -1;
            BuildController();
        }

        /// <summary>
        /// 角色被销毁时的处理
        /// </summary>
        /// <param name="sender"> 角色的控制器 </param>
        protected virtual void OnControllerDestory(ControllerBase sender)
        {
            // Only the current controller clears the reference, so a destroy event from any other
            // controller leaves Controller as it is.
            if (sender.gameObject == Controller)
            {
                Controller = null;
            }
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        /// <returns> 是否销毁成功 </returns>
        public override bool DestroyObject()
        {
            return true;
        }

        // 删除当前生物对象前的实现函数
        public override void OnDestoryImpl()
        {
            // 销毁状态栏
            if (null != mHeaderView)
            {
                Object.Destroy(mHeaderView.gameObject);
            }

            if (null == Controller)
            {
                return;
            }

            var ctrller = Controller.GetComponent<H2DPlayerController>();
            if (null != ctrller)
            {
                // Removes the handler added in BuildController so the destroyed controller no
                // longer calls back into this monster.
                ctrller.OnControllerDestroy -= OnControllerDestory;
            }
        }
        #endregion

    }

    /// <summary>
    /// Singleton store of Monster objects keyed by their actor ID string.
    /// </summary>
    public class MonsterManager : ObjectManager<MonsterManager, Monster, string>
    {

        public MonsterManager()
        { }

        public static void HandleMonsterEnterSceneMsg(S2C_CharacterEnterScene msg)
        {
            if (msg.Players != null)
            {
                for (int i = 0; i < msg.Players.Length; ++i)
                {
                    BaseCharacterInfo info = msg.Players[i];
                    // Monsters from enter-scene messages are added without attaching them; an
                    // actor ID that is already known only gets its info replaced.
                    Inst.NewMonster(info.actorId, info, false);
                }
            }
        }

        public static void HandleMonsterLeaveSceneMsg(S2C_CharacterLeaveScene msg)
        {
            Inst.RemoveMonster(msg.actorId);
        }

        public Monster NewMonster(string actorID, BaseCharacterInfo info, bool attach = true)
        {
            // For a known actor ID, only BaseInfo is replaced below; the existing controller is
            // not rebuilt.
            Monster monster = FindMonster(actorID);
            if (null == monster)
            {
                monster = new Monster(info);
                Add(actorID, monster, attach);
            }
            else
            {
                // update info
                monster.BaseInfo = info;
            }

            return monster;
        }

        public bool RemoveMonster(string actorID)
        {
            Monster monster = Find(actorID);
            if (null == monster)
            {
                return false;
            }
            else
            {
                bool result = Remove(actorID);
                return result;
            }
        }

        public void RemoveAllMonster()
        {
            RemoveAll();
        }

        public Monster FindMonster(string actorID, params object[] ps)
        {
            Monster monster = Find(actorID);
            // Creates and attaches a monster only on a miss with exactly one extra argument whose
            // runtime type is exactly BaseCharacterInfo; a subclass does not match.
            if (null == monster && null != ps && 1 == ps.Length && ps[0].GetType() == typeof(BaseCharacterInfo))
            {
                return NewMonster(actorID, (BaseCharacterInfo)ps[0]);
            }
            return monster;
        }

        public bool AttachMonster(Monster p)
        {
            // Attach counts as successful only when it returns the same instance.
            bool result = p == Attach(p);
            return result;
        }

        public bool DetachMonster(Monster p)
        {
            // The two negations cancel, so this is true exactly when Detach returns p.
            bool result = ! (p == Detach(p));
            return !result;
        }

    }

}
