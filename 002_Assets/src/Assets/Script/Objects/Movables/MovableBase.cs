/*
 * Common base for scene objects that move, such as characters and hidden weapons. It keeps the
 * object's Unity-space position, the controller GameObject that represents it in the scene, and
 * values that are looked up lazily and cached, either from that controller or from data tables.
 * Subclasses create the controller in BuildController. DestoryController tears it down, calling
 * the OnDestoryImpl hook first while Controller is still set.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Controllers.Movables;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Objects.Movables
{
	/// <summary>
	/// 可移动对象
	/// </summary>
    public abstract class MovableBase : ISceneObject, IMovable
    {
		#region 公共属性
        /// <summary>
		/// 控制对象
		/// </summary>
        public GameObject Controller
        {
            get { return mController; }
            set { mController = value; }
        }

        /// <summary>
        /// 控制对象变换
        /// </summary>
        public Transform CtrlTrans
        {
            get
            {
				// Returns null without a controller; otherwise the transform is fetched once and
				// cached in mCtrlTrans.
				if (null == mController)
				{
					return null;
				}
                if (null == mCtrlTrans)
                {
                    mCtrlTrans = mController.transform;
                }
                return mCtrlTrans;
            }
        }

        /// <summary>
        /// 当前二维位置
        /// </summary>
        public virtual Vector2 Position2D
        {
            // Converts Unity units to pixels and negates y.
            get
            {
                // -1是一个负数方向的值
                return new Vector2(SharedGlobalParams.U3DUnit2Pixel(mPosition.x), -SharedGlobalParams.U3DUnit2Pixel(mPosition.y));
            }
            set
            {
                // The reverse conversion: the sign of y is negated back and z is fixed at -1, so
                // any z previously set through Position is replaced.
                mPosition = new Vector3(SharedGlobalParams.PixelUnit2U3D(value.x), -SharedGlobalParams.PixelUnit2U3D(value.y), -1);
            }
        }

        /// <summary>
        /// 当前三维位置
        /// </summary>
        public virtual Vector3 Position
        {
            get { return mPosition; }
			set
			{
				mPosition = value;
			}
        }

		/// <summary>
		/// 对象类型
		/// </summary>
		public abstract MovableType MovbType { get; }

		/// <summary>
		/// 朝向
		/// </summary>
		public virtual int FaceDirection
		{
			get
			{
				// The MovableController is looked up once and cached, so Controller must exist on
				// the first call. The result is 1 when the controller faces
				// SharedGlobalParams.RightDir and -1 otherwise.
				if (null == mMovableCtrl)
				{
					mMovableCtrl = Controller.GetComponent<MovableController>();
				}
				return mMovableCtrl.FaceDirection == SharedGlobalParams.RightDir ? 1 : -1;
			}
		}

		/// <summary>
		/// if the object in the screen
		/// </summary>
		public abstract bool InScreen{get;}

        /// <summary>
        /// 取得Unity世界对象的移动碰撞盒尺寸
        /// </summary>
        public Vector3 MoveBoxSize
        {
            get
            {
                // The size is resolved on first access and cached. mBoxGetted is set even when no
                // table row matched, so a miss leaves Vector3.zero for the object's lifetime.
                if (!mBoxGetted)
                {
					// Characters read MoveBoxSize from the enemy, role (by Job and Lvl) or NPC
					// table depending on their kind, with the branches tried in that order.
					if (MovbType == MovableType.character)
					{
						var character = this as ICharacter;
						if (character.IsMonster)
						{
							var monster = character as IMonster;
							var desc = EnemyLuaTable.Inst[monster.EnemyID];
							if (null != desc)
							{
								mBoxSize = desc.MoveBoxSize;
							}
						}
						else if (character.IsLocalPlayer || character.IsPlayer)
						{
							var player = character as Player;
							var desc = RoleLuaTable.Inst[player.Job, player.Lvl];
							if (null != desc)
							{
								mBoxSize = desc.MoveBoxSize;
							}
						}
						else if (character.IsNpc)
						{
							var npc = character as Npc;
							var desc = NpcLuaTable.Inst[npc.NpcID];
							if (null != desc)
							{
								mBoxSize = desc.MoveBoxSize;
							}
						}
					}
					else if (MovbType == MovableType.hideWeapon)
					{
						var hideWeapon = this as HideWeaponObject;
						if (null != hideWeapon)
						{
							// Hidden weapons use BoxSize from the HideWeaponLuaTable row for their
							// ModelID and Lvl, so both must be set before the first read.
							var desc = HideWeaponLuaTable.Inst[hideWeapon.ModelID, hideWeapon.Lvl];
							if (null != desc)
							{
								mBoxSize = desc.BoxSize;
							}
						}
					}

                    mBoxGetted = true;
                }
                return mBoxSize;
            }
        }

		/// <summary>
		/// model's id
		/// </summary>
		public abstract int ModelID { get; set; }

		/// <summary>
		/// 模型资源名
		/// </summary>
		public abstract string ModelName { get; }

		/// <summary>
		/// 动画组ID
		/// </summary>
		public abstract int AnimGroupID { get; }
		#endregion

		#region 公共方法

		/// <summary>
		/// build the controller of the object
		/// </summary>
		public abstract bool BuildController();

		public virtual void OnDestoryImpl()
		{

		}

        public virtual bool DestoryController()
        {
			// The hook runs before the controller is destroyed so subclasses can still read it.
			// OnDestroyBefore is then called on the ControllerBase before GameObject.Destroy.
			OnDestoryImpl();
			if (null != Controller)
			{
				var ctrl = Controller.GetComponent<ControllerBase>();
				if (null != ctrl)
				{
					ctrl.OnDestroyBefore();
				}
				GameObject.Destroy(Controller);
			}
            // Controller is cleared in every case, and the method always returns true.
            Controller = null;
            return true;
        }

		/// <summary>
		/// destory the object
		/// </summary>
		public abstract bool DestroyObject();
		#endregion

		#region 私有变量
		/// <summary>
		/// Unity世界对象控制脚本
		/// </summary>
		protected GameObject mController;
		/// <summary>
		/// Unity世界对象的变换对象
		/// </summary>
		protected Transform mCtrlTrans;
		/// <summary>
		/// Unity世界的对象位置
		/// </summary>
		protected Vector3 mPosition = Vector3.zero;
        /// <summary>
        /// 碰撞盒尺寸是否已取得
        /// </summary>
        private bool mBoxGetted = false;
        /// <summary>
        /// Unity世界对象的碰撞方框
        /// </summary>
        private Vector3 mBoxSize = Vector3.zero;
		/// <summary>
		/// 模型控制脚本
		/// </summary>
		private MovableController mMovableCtrl = null;
		#endregion

	}
}
