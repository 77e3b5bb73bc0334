/*
 * Represents one thrown hidden-weapon projectile as a scene object. It holds the launch data
 * (owner, start and end positions, speeds, level, and the HideWeaponLuaTable row in MetaData) and
 * builds the Unity GameObject that shows it. BuildController picks a controller template by the
 * resource row's PartName and instantiates it. It then either clones the owner's character model
 * or loads the part effect asynchronously, in which case setup finishes in OnHideWeaponLoaded.
 * When a setup step fails, the object asks HideWeaponManager to delete it by DynamicID; on
 * teardown, OnDestoryImpl runs before the base class destroys the controller, so it can still read
 * the weapon's transform and spawn the finishing effect there.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Controllers;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Controllers.Movables;
using Assets.Script.Loader;
using Assets.Script.Events;
using Assets.Script.Effect;
using Assets.Script.Logic.Models;

namespace Assets.Script.Objects.Movables
{
	/// <summary>
	/// 暗器对象
	/// </summary>
	public class HideWeaponObject : MovableBase
	{
		#region 公共属性
		/// <summary>
		/// 动态ID
		/// </summary>
		public string DynamicID
		{
			get { return mDynamicID; }
			set { mDynamicID = value; }
		}

		/// <summary>
		/// 最后一次场景坐标范围
		/// </summary>
		public Rect InSceneRect
		{
			get { return mInSceneRect; }
			set { mInSceneRect = value; }
		}

		/// <summary>
		/// 拥有者
		/// </summary>
		public IActor OwnerSceneObj
		{
			get { return mOwnerSceneObj; }
			set { mOwnerSceneObj = value; }
		}

		/// <summary>
		/// 对象类型
		/// </summary>
		public override MovableType MovbType { get { return MovableType.hideWeapon; } }

		/// <summary>
		/// 模型ID
		/// </summary>
		public override int ModelID
		{
			get
			{
				return mModelID;
			}
			set
			{
				mModelID = value;
			}
		}

		/// <summary>
		/// 等级
		/// </summary>
		public int Lvl
		{
			get
			{
				return mLvl;
			}
			set
			{
				mLvl = value;
			}
		}

		/// <summary>
		/// if the object in the screen
		/// </summary>
		public override bool InScreen
		{
			// Always reported as on screen, whatever the object's position.
			get { return true; }
		}            

		/// <summary>
		/// 速度
		/// </summary>
		public Vector3 Speed
		{
			get { return mSpeed; }
			set { mSpeed = value; }
		}

		/// <summary>
		/// 终点
		/// </summary>
		public Vector3 EndPos
		{
			get { return mEndPos; }
			set { mEndPos = value; }
		}

		/// <summary>
		/// 初始速度y方向
		/// </summary>
		public float StartSpeedY
		{
			get { return mStartSpeedY; }
			set { mStartSpeedY = value; }
		}

		/// <summary>
		/// 元数据
		/// </summary>
		public HideWeaponLuaTable.ValDesc MetaData
		{
			get { return mMetaData; }
			set { mMetaData = value; }
		}

		/// <summary>
		/// 结束移动
		/// </summary>
		public bool MoveEndStoped
		{
			get
			{
				// True for every mode except back mode and the 静止射线 mode. Back mode is checked
				// first, so a back-mode weapon gives false whatever its MoveMode is.
				if (MetaData.IsBackMode)
				{
					return false;
				}

				if (MetaData.MoveMode == 暗器运动模式.静止射线)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// 超出屏幕处理
		/// </summary>
		public bool OutBoundsStoped
		{
			get
			{
				// Both conditions must hold: KeepCollider must be set and MoveMode must not be
				// 静止射线. For example, KeepCollider false gives false for any mode.
				if (!MetaData.KeepCollider)
				{
					return false;
				}

				if (MetaData.MoveMode == 暗器运动模式.静止射线)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// 初始位置
		/// </summary>
		public Vector3 StartPos
		{
			get
			{
				return mStartPos;
			}
			set
			{
				mStartPos = value;
			}
		}

        /// <summary>
        /// 中心高度
        /// </summary>
        public float HelfSizeY
        {
            get
            {
                // Half the configured box height, read from MetaData, so MetaData must be
                // assigned. For example, BoxSize.y 2 gives 1; OnOveredEffectLoaded lifts the
                // finishing effect by the same amount.
                return mMetaData.BoxSize.y * 0.5f;
            }
        }

		/// <summary>
		/// 模型控制脚本
		/// </summary>
		public H2DCharacterModelAnimation CharaModelCtrl
		{
			get { return mCharaModelCtrl; }
			set { mCharaModelCtrl = value; }
		}

		/// <summary>
		/// 提供方的动画组ID
		/// </summary>
		public override int AnimGroupID
		{
			get
			{
				// Reads the animation group from the H2DCharacterController on the parent of
				// CharaModelCtrl, so CharaModelCtrl must be set. The result is -1 when that parent
				// carries no such controller.
				var parentCtrl = mCharaModelCtrl.transform.parent.GetComponent<H2DCharacterController>();
				if (null == parentCtrl)
				{
					return -1;
				}
				return parentCtrl.Actor.AnimGroupID;
			}
		}

		/// <summary>
		/// 提供方的模型名
		/// </summary>
		public override string ModelName
		{
			get
			{
				// Same parent lookup as AnimGroupID; the result is an empty string when the parent
				// has no H2DCharacterController.
				var parentCtrl = mCharaModelCtrl.transform.parent.GetComponent<H2DCharacterController>();
				if (null == parentCtrl)
				{
					return string.Empty;
				}
				return parentCtrl.Actor.ModelName;
			}
		}

		/// <summary>
		/// 特效是否播放完了
		/// </summary>
		public bool IsEffectOvered
		{
			get
			{
				// Without a controller there is nothing left to play, so the effects count as
				// finished.
				if (null == Controller)
				{
					return true;
				}
				// A missing component counts as finished. The result is false only while a
				// SceneFrameAnim in the children is not Overed, or an EffectEvent is playing or
				// not Overed.
				var anim = Controller.GetComponentInChildren<SceneFrameAnim>();
				if (null != anim)
				{
					if (!anim.Overed)
					{
						return false;
					}
				}
				var effectEvent = Controller.GetComponentInChildren<EffectEvent>();
				if (null != effectEvent)
				{
					if (effectEvent.Playing || !effectEvent.Overed)
					{
						return false;
					}
				}
				return true;
			}
		}
		#endregion

		#region 公共方法
		public override bool BuildController()
		{
			// The resource row is looked up by MetaData.ResID, so MetaData must be set before the
			// object is attached.
			var hideWeaponResData = HideWeaponResLuaTable.Inst[mMetaData.ResID];
            string controllerPath = string.Empty;
            // PartName "0" marks a weapon that reuses a copy of the owner's own model, and that
            // case uses a separate controller template.
            if (hideWeaponResData.PartName == "0")
            {
                controllerPath = SharedPrefabObjectDataHelper.HideWeaponControllerTempName_0;
            }
            else
            {
                controllerPath = SharedPrefabObjectDataHelper.HideWeaponControllerTempName;
            }
			// Templates are found by child name under the scene's controller template root. A
			// missing template makes BuildController return false, so the manager keeps the object
			// unattached.
			var controllerPrefab = InSceneLogicModel.Inst.CtrlsTemplate.transform.Find(controllerPath);
			if (null == controllerPrefab)
			{
				return false;
			}
			Controller = Object.Instantiate(controllerPrefab.gameObject) as GameObject;
			InSceneLogicModel.Inst.AddEffect(Controller);

			var tempTrans = Controller.transform;
			tempTrans.localPosition = Vector3.zero;
			tempTrans.localScale = Vector3.one;
			tempTrans.localRotation = SharedGlobalParams.IdentityQuat;
			Controller.SetActive(true);

			controllerPrefab = null;

			var ctrl = Controller.GetComponent<HideWeaponController>();
			ctrl.SceneObject = this;
			// When the controller raises OnControllerDestroy for this GameObject,
			// OnControllerDestory clears Controller. OnDestoryImpl removes this handler again.
			ctrl.OnControllerDestroy += OnControllerDestory;

			// An empty PartName falls back to a fixed part name with an empty HidePart, so the
			// load below always receives a name. This runs after the template choice, so an empty
			// name still uses the ordinary template.
			if (string.IsNullOrEmpty(hideWeaponResData.PartName))
			{
				hideWeaponResData.HidePart = string.Empty;
                hideWeaponResData.PartName = "长戟";
			}
			if (null != mCharaModelCtrl)
			{
                // With an owner model and PartName "0", the owner's model is cloned under the
                // controller and the weapon is set up at once. The owner comes from the
                // ControllerBase on the model's parent; without one, the weapon is queued for
                // deletion and BuildController returns false.
                if (hideWeaponResData.PartName == "0")
			    {
			        ctrl.mWeaponObject = Object.Instantiate(mCharaModelCtrl.gameObject) as GameObject;
                    ctrl.mWeaponObject.transform.parent = ctrl.transform;
                    var controller = mCharaModelCtrl.transform.parent.GetComponent<ControllerBase>();
                    if (null == controller)
                    {
                        HideWeaponManager.Inst.DeleteDelay(DynamicID);
                        return false;
                    }
                    ctrl.mOwner = controller.SceneObject;
			    }
                else
                {
                    // Every other case loads the part asynchronously and reports success right
                    // away. The weapon object exists only once OnHideWeaponLoaded runs, receiving
                    // hideWeaponResData and ctrl as ps[0] and ps[1].
                    EffectResourceManager.OnLoadEffect(hideWeaponResData.PartName, OnHideWeaponLoaded, hideWeaponResData, ctrl);
                    return true;
                }
				
			}
			else
			{
				EffectResourceManager.OnLoadEffect(hideWeaponResData.PartName, OnHideWeaponLoaded, hideWeaponResData, ctrl);
				return true;
			}
			// Only the cloned-model path reaches here. Init and the radar coroutine are the same
			// final steps OnHideWeaponLoaded performs after a load.
			ctrl.gameObject.SetActive(true);
			ctrl.Init(hideWeaponResData, 0);
			ctrl.StartCoroutine(ctrl.UpdateRadarFlag(OwnerSceneObj));
			return true;
		}

		public override bool DestroyObject()
		{
			// Nothing is released here; the controller GameObject is torn down by
			// DestoryController.
			return true;
		}

		private void OnHideWeaponLoaded(GameObject loaded, params object[] ps)
		{
			var resData = ps[0] as HideWeaponResLuaTable.ValDesc;
			var ctrl = ps[1] as HideWeaponController;

			// Missing callback arguments, or a failed load below, remove the weapon through
			// HideWeaponManager by DynamicID rather than keeping a controller with no weapon
			// object.
			if (null == resData || null == ctrl)
			{
				HideWeaponManager.Inst.DeleteDelay(DynamicID);
				return;
			}

			if (null == loaded)
			{
				// The error names the owner's GameObject when a model controller is known, and
				// names the part unless PartName is "0".
				if (null != mCharaModelCtrl)
				{
				    if (resData.PartName == "0")
				    {
				        Debug.LogError(string.Format("生物[{0}]身上找不到模型,无法发射暗器！", mCharaModelCtrl.transform.parent.name));
				    }
				    else
				    {
                        Debug.LogError(string.Format("生物[{0}]身上找不到部件[{1}],无法发射暗器！", 
                            mCharaModelCtrl.transform.parent.name, resData.PartName));
				    }
				}
				else
                {
                    if (resData.PartName == "0")
                    {
                        Debug.LogError(string.Format("生物身上找不到模型,无法发射暗器！"));
                    }
                    else
                    {
                        Debug.LogError(string.Format("生物身上找不到部件[{0}],无法发射暗器！",
                            resData.PartName));
                    }
				}
                HideWeaponManager.Inst.DeleteDelay(DynamicID);
                return;
			}
			// With an owner model, the loaded prefab is copied under the controller and the owner
			// is taken from the ControllerBase on the model's parent. A missing ControllerBase
			// deletes the weapon before Init runs.
			if (null != mCharaModelCtrl)
			{
				ctrl.mWeaponObject = Object.Instantiate(loaded) as GameObject;
				ctrl.mWeaponObject.transform.parent = ctrl.transform;
				var controller = mCharaModelCtrl.transform.parent.GetComponent<ControllerBase>();
				if (null == controller)
				{
					HideWeaponManager.Inst.DeleteDelay(DynamicID);
					return;
				}
				ctrl.mOwner = controller.SceneObject;
			}
			else
			{
				// Without an owner model, only the prefab copy is attached and mOwner is left
				// unset.
				ctrl.mWeaponObject = Object.Instantiate(loaded) as GameObject;
				ctrl.mWeaponObject.transform.parent = ctrl.transform;
			}
			ctrl.gameObject.SetActive(true);
			ctrl.Init(resData, 0);
			ctrl.StartCoroutine(ctrl.UpdateRadarFlag(OwnerSceneObj));
		}

		private void OnControllerDestory(ControllerBase sender)
		{
			// Only the current controller is cleared, so an event from an older, replaced
			// controller does not clear a newer one.
			if (sender.gameObject == Controller)
			{
				Controller = null;
			}
		}

		public override void OnDestoryImpl()
		{
			// DestoryController calls this before destroying Controller, so the controller and its
			// weapon object are still present here.
			if (null == Controller)
			{
				return;
			}
			var ctrl = Controller.GetComponent<MovableController>();
			if (null != ctrl)
			{
				ctrl.OnControllerDestroy -= OnControllerDestory;
			}

			// A finishing effect is spawned only when both MetaData and the controller exist and
			// the resource row names an OveredEffect. It is placed at the weapon object's world
			// position, scale and rotation, or at the controller's when no weapon object was
			// created.
			var hideWeaponCtrl = Controller.GetComponent<HideWeaponController>();
			if (null != mMetaData && null != hideWeaponCtrl)
			{
				var hideWeaponResData = HideWeaponResLuaTable.Inst[mMetaData.ResID];
				if (null != hideWeaponResData)
				{
					if (!string.IsNullOrEmpty(hideWeaponResData.OveredEffect))
					{
						Transform trans = null;
						if (null != hideWeaponCtrl.mWeaponObject)
						{
							trans = hideWeaponCtrl.mWeaponObject.transform;
						}
						else
						{
							trans = hideWeaponCtrl.transform;
						}						
						if (null != trans)
						{
							// Position, scale and rotation are captured now and passed as ps[1] to
							// ps[3], so they stay valid after the controller is destroyed.
							EffectResourceManager.OnLoadEffect(hideWeaponResData.OveredEffect, OnOveredEffectLoaded,
								hideWeaponResData, trans.position, trans.lossyScale, trans.rotation);
						}
						else
						{
							EffectResourceManager.OnLoadEffect(hideWeaponResData.OveredEffect, OnOveredEffectLoaded,
								hideWeaponResData, Vector3.zero, Vector3.one, SharedGlobalParams.IdentityQuat);
						}
					}
				}
			}
		}

		private void OnOveredEffectLoaded(GameObject loaded, params object[] ps)
		{
			var resData = ps[0] as HideWeaponResLuaTable.ValDesc;
			// The transform values are unboxed in the order OnDestoryImpl passed them.
			var pos = (Vector3)ps[1];
			var scale = (Vector3)ps[2];
			var rot = (Quaternion)ps[3];

			if (null == resData || null == loaded)
			{
				return;
			}
			var overedPrefab = loaded.transform;
			if (null != overedPrefab)
			{
				var effect = Object.Instantiate(overedPrefab.gameObject) as GameObject;
				InSceneLogicModel.Inst.AddEffect(effect);
				var newTransform = effect.transform;

                // Lifts the effect by half the box height, the same value HelfSizeY gives. For
                // example, BoxSize.y 1.5 raises pos.y by 0.75.
                pos.y += mMetaData.BoxSize.y * 0.5f;

				newTransform.localPosition = pos;
				newTransform.localScale = scale;
				newTransform.localRotation = rot;
				effect.SetActive(true);
				SoundController.CreateSound(newTransform, resData.EndedSounds);
				// Only one component gets 结束后自动销毁: the SceneFrameAnim if one is found, otherwise
				// the EffectEvent. With neither component, no flag is set.
				var anim = effect.GetComponentInChildren<SceneFrameAnim>();
				if (null != anim)
				{
					anim.结束后自动销毁 = true;
					return;
				}
				var effectEvent = effect.GetComponentInChildren<EffectEvent>();
				if (null != effectEvent)
				{
					effectEvent.结束后自动销毁 = true;
				}
			}
		}
		#endregion

		#region 私有变量
		/// <summary>
		/// 等级
		/// </summary>
		private int mLvl;
		/// <summary>
		/// 拥有者
		/// </summary>
		private IActor mOwnerSceneObj;
		/// <summary>
		/// 初始速度y方向
		/// </summary>
		private float mStartSpeedY;
		/// <summary>
		/// 元数据
		/// </summary>
		private HideWeaponLuaTable.ValDesc mMetaData;
		/// <summary>
		/// 模型控制脚本
		/// </summary>
		private H2DCharacterModelAnimation mCharaModelCtrl;
		/// <summary>
		/// 动态ID
		/// </summary>
		private string mDynamicID = string.Empty;
		/// <summary>
		/// 模型ID
		/// </summary>
		private int mModelID = -1;
		/// <summary>
		/// 速度
		/// </summary>
		private Vector3 mSpeed = Vector3.zero;
		/// <summary>
		/// 终点
		/// </summary>
		private Vector3 mEndPos = Vector3.zero;
		/// <summary>
		/// 初始位置
		/// </summary>
		private Vector3 mStartPos = Vector3.zero;
		/// <summary>
		/// 最后一次场景坐标范围
		/// </summary>
		private Rect mInSceneRect = new Rect(0f, 0f, 0f, 0f);
		#endregion
	}
}
