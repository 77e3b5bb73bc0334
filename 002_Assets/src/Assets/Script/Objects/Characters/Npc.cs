/*
 * Represents a non-player character placed at a position by NPC ID, and NpcManager keeps these
 * characters keyed by that ID. Name, model, head height and animation group are all looked up in
 * NpcLuaTable and ModelLuaTable, with empty or zero fallbacks when a row is missing.
 * BuildController loads an H2DNPCController prefab, gives it a trigger box, a sprite shadow and a
 * header view, and subscribes to the controller's destroy event, which OnDestoryImpl unsubscribes.
 * OnAutoTalk shows a speech bubble only when the local player is close and the NPC is not busy.
 */
using System;
using Assets.Script.Controllers;
using Assets.Script.Effects;
using Assets.Script.Loader;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Movables;
using Assets.Script.Tools;
using Assets.Script.U3DGUI;
using Assets.Script.UIView;
using Assets.Script.UIView.Chara;
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Main;

namespace Assets.Script.Objects.Characters
{
    public class Npc : MovableBase, ICharacter, INpc, IAttribute
    {
        #region ICharacter
        /// <summary>
        /// Fixed by the constructor; -1 is the value if the constructor never assigns it.
        /// </summary>
        private readonly int mNpcID = -1;
        private int mHP;
        private int mModelID = -1;
        private CharacterHeaderView mHeaderView;

        /// <summary>
        /// While set, OnAutoTalk does nothing.
        /// </summary>
        private bool mIsBusy;

        public Npc(params object[] ps)
        {
            // ps must hold the NPC ID as an int at index 0 and the position as a Vector3 at index
            // 1; both are unboxing casts, so other types throw.
            mNpcID = (int) ps[0];
            Position = (Vector3) ps[1];
        }

        public CharacterHeaderView HeaderView
        {
            get { return mHeaderView; }
        }

        public override MovableType MovbType
        {
            get { return MovableType.character; }
        }

        public CharacterType CharaType
        {
            get { return CharacterType.NPC; }
        }

        public bool IsLocalPlayer
        {
            get { return false; }
        }

        public bool IsPlayer
        {
            get { return false; }
        }

        public bool IsMonster
        {
            get { return false; }
        }

        public bool IsNpc
        {
            get { return true; }
        }

        public int NpcID
        {
            get { return mNpcID; }
        }

        public override bool InScreen
        {
            get
            {
                LocalPlayer player = LocalPlayer.Inst;
                // An NPC counts as off screen whenever either controller is missing.
                if (player == null || null == player.Controller || null == Controller)
                {
                    return false;
                }
                Vector2 size = H2DCameraBoundsController.ScreenTo3DSize;
                Vector3 playerPos = player.CtrlTrans.position;
                Vector3 selfPos = CtrlTrans.position;
                // Visible means within one screen size of the player on each axis, with a 0.2 x
                // and 0.3 y margin; for a screen size x of 5, a gap of 5.1 counts as on screen and
                // 5.3 does not.
                if (Mathf.Abs(playerPos.x - selfPos.x) > size.x + 0.2f ||
                    Mathf.Abs(playerPos.y - selfPos.y) > size.y + 0.3f)
                {
                    return false;
                }

                return true;
            }
        }

        public virtual int HP
        {
            get { return mHP; }
            set
            {
                mHP = value;
            }
        }

        public override int AnimGroupID
        {
            get
            {
                var valDesc = NpcLuaTable.Inst[NpcID];
                if (null == valDesc)
                {
                    return 0;
                }
                return valDesc.AnimGroupID;
            }
        }

        public override int ModelID
        {
            get
            {
                // -1 means not looked up yet; the NPC table value is cached on the first
                // successful read.
                if (mModelID == -1)
                {
                    var valDesc = NpcLuaTable.Inst[NpcID];
                    if (null == valDesc)
                    {
                        // A missing row gives 0 without caching, so the next read tries the table
                        // again.
                        return 0;
                    }
                    mModelID = valDesc.ModelID;
                }

                return mModelID;
            }
            set { mModelID = value; }
        }

        public override string ModelName
        {
            get
            {
                string name = string.Empty;
                var modelVal = ModelLuaTable.Inst[ModelID];
                // The model name is empty when ModelID has no model row.
                if (null == modelVal)
                {
                    return string.Empty;
                }

                name = modelVal.ModelName;

                return name;
            }
        }

        public string Name
        {
            get
            {
                var valDesc = NpcLuaTable.Inst[NpcID];
                if (null == valDesc)
                {
                    return string.Empty;
                }
                return valDesc.Name;
            }
        }

        public float HeadHeight
        {
            get
            {
                var valDesc = NpcLuaTable.Inst[NpcID];
                if (null == valDesc)
                {
                    return 0f;
                }
                return valDesc.HeadHeight;
            }
        }

        public bool IsBusy
        {
            get { return mIsBusy; }
            set { mIsBusy = value; }
        }

        /// <summary>
        /// 创建生物的Unity对象
        /// </summary>
        /// <returns> 是否创建成功 </returns>
        public override bool BuildController()
        {
            // 生成该角色和它的光影、父类状态栏
            Vector3 pos = Position;

            // On rebuild, the current local position is saved into Position before the old
            // controller is destroyed, so the new model keeps its place.
            if (null != Controller)
            {
                pos = CtrlTrans.localPosition;
                Position = pos;

                DestoryController();
            }

            var modeldesc = ModelLuaTable.Inst[ModelID];
            if (null == modeldesc)
            {
                return false;
            }

            var mgr = ModelResourceManager.FindManager();
            // Like the monster path, but the controller type is H2DNPCController and the final
            // flag is true.
            var ctrller = mgr.LoadCharaModel<H2DNPCController>(modeldesc.PrefabModelName, ModelName, modeldesc.Scale,
                this, true);
            if (null == ctrller)
            {
                return false;
            }

            Controller = ctrller.gameObject;
            // Controller is assigned before the NpcLuaTable check, so CtrlTrans can be used for
            // the placement steps below.
            Controller.isStatic = true;
            var valDesc = NpcLuaTable.Inst[NpcID];
            if (null == valDesc)
            {
                Debug.LogError("创建NPC失败, 未知的NPCID：" + NpcID);
                return false;
            }

            // Lets OnControllerDestory clear Controller when this GameObject is destroyed.
            ctrller.OnControllerDestroy += OnControllerDestory;
            Controller.name = Name;
            CtrlTrans.localPosition = pos;
            CtrlTrans.localScale = new Vector3(2, 2, 2);
            // 创建Npc共用的组件
            var boxCld = Controller.AddComponent<BoxCollider>();
            boxCld.isTrigger = true;
            // Half of MoveBoxSize with zero depth; MoveBoxSize (2, 4) gives size (1, 2, 0).
            boxCld.size = new Vector2(valDesc.MoveBoxSize.x * 0.5f, valDesc.MoveBoxSize.y * 0.5f);
            // Lifts the box by half its height so its bottom sits at the pivot; with height 2 the
            // center y is 1.
            boxCld.center = new Vector3(0, boxCld.size.y * 0.5f, 0);
            // 创建光影
            var sprite = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "Shadow(107X40)", 10, CtrlTrans);

            // The shadow sprite is centered, made static and tied to the controller, then shrunk
            // to 0.01 scale 1 unit along local z.
            sprite.Pivot = U3DSprite.Pivot_Center;

            var shadow = sprite.gameObject.AddComponent<CharacterGroundShadow>();
            shadow.CacheTrans = shadow.transform;
            shadow.name = "Shadow";
            shadow.gameObject.isStatic = true;
            shadow.图片 = sprite;
            shadow.所属生物 = ctrller;
            shadow.CacheTrans.localPosition = new Vector3(0, 0, 1);
            shadow.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            shadow.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
            
            // The header view is created only after a successful build.
            mHeaderView = CharacterHeaderView.Create(this);

            return true;
        }

        public override int FaceDirection
        {
            get
            {
                var ctrller = Controller.GetComponent<H2DCharacterController>();
                // Gives 1 when the controller faces the camera's right direction and -1 otherwise.
                var rig = Camera.main.transform.TransformDirection(Vector3.right);
                return ctrller.FaceDirection == rig ? 1 : -1;
            }
        }

        /// <summary>
        /// 自动对话
        /// </summary>
        /// <returns></returns>
        public bool OnAutoTalk(string[] dialogs)
        {
            //交易时和正在与npc对话时,不做自动对话处理
            if (IsBusy || LocalPlayer.Inst == null || null == LocalPlayer.Inst.Controller ||
                null == UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                return false;
            }

            // Zeroing z on both points before taking the distance measures only the x and y gap.
            Vector3 player = LocalPlayer.Inst.CtrlTrans.position;
            Vector3 pos = CtrlTrans.position;
            player.z = pos.z = 0;
            var float2 = (player - pos).magnitude;
            // The bubble appears only within 5 units, and true is returned only when it was shown.
            if (float2 < 5)
            {
                PopupDialogView.Popup(弹框类型.NPC自动对话气泡,
                    UISingleViewFadePanel<NoFightMainView>.Inst.gameObject,
                    this, dialogs, NPC对话类型.NPC自动);
                return true;
            }
            return false;
        }

        public void OnDialogueDestroyed(UIBaseView sender)
        {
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
                UnityEngine.Object.Destroy(mHeaderView.gameObject);
            }

            if (null == Controller)
            {
                return;
            }

            var ctrller = Controller.GetComponent<H2DNPCController>();
            if (null != ctrller)
            {
                // Removes the handler added in BuildController.
                ctrller.OnControllerDestroy -= OnControllerDestory;
            }
        }

        #endregion
    }

    /// <summary>
    /// Singleton store of Npc objects keyed by their int NPC ID.
    /// </summary>
    public class NpcManager : ObjectManager<NpcManager, Npc, int>
    {
        public Npc NewNpc(int npcID, bool attach = true, params object[] ps)
        {
            Npc npc = Find(npcID);
            if (null == npc)
            {
                // ps goes straight to the Npc constructor, so it must hold the ID and the
                // position; an ID that is already present returns the existing NPC and ignores ps.
                npc = new Npc(ps);
                Add(npcID, npc, attach);
            }
            return npc;
        }

        public bool RemoveNpc(int npcID)
        {
            Npc npc = Find(npcID);
            if (null == npc)
            {
                return false;
            }
            else
            {
                bool result = Remove(npcID);
                return result;
            }
        }

        public void RemoveAllNpc()
        {
            RemoveAll();
        }

        public Npc FindNpc(int id, params object[] ps)
        {
            Npc npc = Find(id);
            // Calls NewNpc only on a miss with exactly one argument whose runtime type is exactly
            // BaseCharacterInfo, passing that argument as ps.
            if (null == npc && null != ps && ps.Length == 1 && ps[0].GetType() == typeof (BaseCharacterInfo))
            {
                return NewNpc(id, true, ps[0]);
            }
            return npc;
        }

        public bool AttachNpc(Npc p)
        {
            // Attach counts as successful only when it returns the same instance.
            bool result = p == Attach(p);
            return result;
        }

        public bool DetachNpc(Npc p)
        {
            // The two negations cancel, so this is true exactly when Detach returns p.
            bool result = !(p == Detach(p));
            return !result;
        }
    }
}
