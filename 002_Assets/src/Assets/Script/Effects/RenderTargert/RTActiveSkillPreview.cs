/*
 * Renders a live preview of a character performing one skill into a temporary render texture,
 * inside its own loaded scene. SetParams allocates the texture, creates a RenderTargetScene under
 * RenderTargetManager and starts loading the scene. Update then polls until loading ends and,
 * while mCamera is still null, calls OnSceneLoadOvered to point the scene camera at the texture
 * and build the character. ChangeParams either pushes new skill settings into the existing
 * SkillPreviewRTController or, when the scene ID differs, tears the controller down and nulls
 * mCamera so the same Update path rebuilds everything once the new scene loads.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.Controllers;
using Assets.Script.Objects.Characters;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.U3DGUI;
using Assets.Script.Tools;
using Assets.Script.UIView.Loader;

namespace Assets.Script.Effects.RenderTargert
{
	/// <summary>
	/// 技能当前等级展示效果
	/// </summary>
	public class RTActiveSkillPreview : RenderTarget
	{
		#region 二进制导入/导出数据
		/// <summary>
		/// Character level used with mJob to look up the role table row; BuildController falls back
		/// to level 1 when the pair has no row.
		/// </summary>
		private short mLv = 0;
		private 职业类型 mJob = 职业类型.max;
		private int mSkillID = 0;
		private byte mSkillLv = 0;
		
		private 技能槽位 mSolt = 技能槽位.max;
		private byte mSoltIndex = 0;
		
		private int mSceneID = 0;
		#endregion

		/// <summary>
		/// Scene holding the camera and the character; created once in SetParams and reused across
		/// scene changes.
		/// </summary>
		private RenderTargetScene mRenderScene = null;
		private GameObject mController = null;
        /// <summary>
        /// Null until the scene finishes loading and BuildController succeeds, and set back to null
        /// in ChangeParams when the scene ID changes.
        /// </summary>
        private SkillPreviewRTController mPreviewCtrl = null;

		private Vector3 mShowPos = Vector3.zero;
		private Vector2 mFollowOffset = Vector2.zero;
		/// <summary>
		/// Orthographic size applied to the scene camera, both on first setup and in ChangeParams.
		/// </summary>
		private float mVipwPortSize = 1.0f;
		private float mReplayTime = 1.0f;

		public RTActiveSkillPreview()
			: base()
		{
		}

		public override RTClientType RTType
		{
			get
			{
				return RTClientType.skill_preview;
			}
		}

		public override bool Already
		{
			get
			{
				// True once the scene reports it is no longer loading; Update relies on this to
				// know when the camera can be set up.
				return false == mRenderScene.载入中;
			}
		}

		public override Camera SourceCamera
		{
			get
			{
				if (null == mRenderScene)
				{
					return null;
				}
				return mRenderScene.camera;
			}
		}

		public override bool SetParams(params object[] ps)
		{
			// The old texture is marked not ready before the argument count is checked, so even a
			// rejected call leaves it not ready.
			if (null != mTexture)
			{
				mTexture.Ready = false;
			}
			// Expects exactly 13 arguments in this order: job, level, skill ID, skill level, slot,
			// slot index, show position, camera follow offset, viewport size, replay interval,
			// scene ID, texture width and texture height; each unboxing cast throws if the boxed
			// type differs.
			if (null == ps || 13 != ps.Length)
			{
				return false;
			}
			mJob = (职业类型)ps[0];
			mLv = (short)ps[1];
			mSkillID = (int)ps[2];
			mSkillLv = (byte)ps[3];

			mSolt = (技能槽位)ps[4];
			mSoltIndex = (byte)ps[5];

			mShowPos = (Vector3)ps[6];
			mFollowOffset = (Vector2)ps[7];
			mVipwPortSize = (float)ps[8];
			mReplayTime = (float)ps[9];
			mSceneID = (int)ps[10];
			int wid = (int)ps[11];
			int hei = (int)ps[12];

			mTexture = RenderTargetTexture.GetTemporary(wid, hei, 24);

			GameObject obj = new GameObject("SkillPreviewScene");
			Transform trans = obj.transform;
			trans.parent = RenderTargetManager.Inst.transform;
			trans.localPosition = Vector3.zero;

			mRenderScene = obj.AddComponent<RenderTargetScene>();

			InitVP();

			// Only starts the load; the camera and character are set up later from Update once
			// Already turns true.
			mRenderScene.DoChangeScene(mSceneID);

			return true;
		}

		public override bool ChangeParams(params object[] ps)
		{
			// Takes the same first ten values as SetParams plus the scene ID, but no texture size,
			// so the texture keeps its original dimensions.
			if (null == ps || 11 != ps.Length)
			{
				return false;
			}

			mJob = (职业类型)ps[0];
			mLv = (short)ps[1];
			mSkillID = (int)ps[2];
			mSkillLv = (byte)ps[3];

			mSolt = (技能槽位)ps[4];
			mSoltIndex = (byte)ps[5];

			mShowPos = (Vector3)ps[6];
			mFollowOffset = (Vector2)ps[7];
			mVipwPortSize = (float)ps[8];
			mReplayTime = (float)ps[9];

			int sceneid = (int)ps[10];
			if (sceneid != mSceneID)
			{
				mSceneID = sceneid;
				if (null != mPreviewCtrl)
				{
					mPreviewCtrl.OnControllerDestroy -= OnControllerDestory;
					mPreviewCtrl.DoDestroy();
					mPreviewCtrl = null;
				}
				// Clearing mCamera is what makes Update call OnSceneLoadOvered again after the new
				// scene loads, rebuilding the camera and character.
				mCamera = null;
				mRenderScene.DoChangeScene(mSceneID);
				return true;
			}
			if (null != mPreviewCtrl)
			{
				// These are the same values BuildController assigns on first build, so the running
				// character picks up the new skill without being recreated.
				mPreviewCtrl.初始位置 = mRenderScene.CacheTrans.position + mShowPos;
				mPreviewCtrl.重播间隔 = mReplayTime;
				mPreviewCtrl.演示技能ID = mSkillID;
				mPreviewCtrl.演示技能等级 = mSkillLv;
				mPreviewCtrl.槽 = mSolt;
				mPreviewCtrl.槽索引 = mSoltIndex;
				mPreviewCtrl.CameraOffset = mFollowOffset;
				mPreviewCtrl.重新开始 = true;
			}

			if (null != mCamera && null != mCamera.摄像机)
			{
				mCamera.摄像机.orthographicSize = mVipwPortSize;
			}
			return true;
		}

		public override void Stop()
		{
			if (null != mRenderScene)
			{
				// The handler is removed before DoDestroy so OnControllerDestory is not raised by
				// this teardown.
				mRenderScene.ClearScene(true);
			}
			if (null != mPreviewCtrl)
			{
				mPreviewCtrl.OnControllerDestroy -= OnControllerDestory;
				mPreviewCtrl.DoDestroy();
			}

			base.Stop();
		}

		private void OnSceneLoadOvered()
		{
			// Runs from Update once the scene has loaded; it copies the main camera's settings,
			// then redirects output to the render texture with a fully transparent clear colour
			// and orthographic projection.
			mCamera = mRenderScene.摄像机;
			mCamera.摄像机.CopyFrom(Camera.main);
			mCamera.摄像机.targetTexture = Texture.Texture;
			mCamera.渲染目标 = this;

			mCamera.摄像机.clearFlags = CameraClearFlags.SolidColor;
			mCamera.摄像机.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			mCamera.摄像机.orthographic = true;
			mCamera.摄像机.orthographicSize = mVipwPortSize;
			mCamera.gameObject.SetActive(true);
			mCamera.enabled = true;

			Texture.Ready = true;
			BuildController();
		}

		private void BuildController()
		{
			// If the job and level pair has no role row, falls back to 孙悟空 at level 1 and logs an
			// error.
			RoleLuaTable.ValDesc roleData = RoleLuaTable.Inst[(int)mJob, mLv];
			if (null == roleData)
			{
				mJob = 职业类型.孙悟空;
				mLv = 1;
				roleData = RoleLuaTable.Inst[(int)mJob, mLv];

				Debug.LogError("创建本地玩家失败, 未知的角色：" + mJob.ToString() + ", " + mLv.ToString());
			}
			ModelLuaTable.ValDesc modelData = ModelLuaTable.Inst[roleData.ModelID];
			if (null == modelData)
			{
				// Without a model row no controller is built, leaving mPreviewCtrl null so
				// ChangeParams skips its controller updates.
				return;
			}
			Player ply = new Player(new BaseCharacterInfo { Job = (int)mJob, Lv = mLv, Name = roleData.Name });
			ply.IsRenderTarget = true;

			ModelResourceManager modelMgr = ModelResourceManager.FindManager();
			mPreviewCtrl = modelMgr.LoadCharaModel<SkillPreviewRTController>(modelData.PrefabModelName, modelData.ModelName, modelData.Scale, ply, true);
			if (null == mPreviewCtrl)
			{
				return;
			}
            mPreviewCtrl.CacheTrans.localScale = new Vector3(2, 2, 2);
            mPreviewCtrl.OnControllerDestroy += OnControllerDestory;
			// mController keeps the GameObject so OnControllerDestory can tell whether the
			// destroyed controller is the current one.
			ply.Controller = mController = mPreviewCtrl.gameObject;
			mController.name = roleData.Name + "_技能预览中!";
			Transform ctrlTrans = mController.transform;
			ctrlTrans.localPosition = mRenderScene.CacheTrans.position + mShowPos;
			H2DCameraController camCtrl = mController.AddComponent<H2DCameraController>();
			camCtrl.摄像机 = mRenderScene.摄像机.camera;
			mPreviewCtrl.mInScene = mRenderScene;

			CharacterController characterControll = mPreviewCtrl.GetComponent<CharacterController>();
			if (null == characterControll)
			{
				characterControll = mController.AddComponent<CharacterController>();
			}
			// The collider uses half the role's move box: a MoveBoxSize of (2, 4) gives a radius
			// of 0.5 and a height of 2, and the center is raised by half the height plus 0.0001 so
			// the capsule's bottom sits just above the previous center.
			Vector2 colliderSize = roleData.MoveBoxSize / 2;
			characterControll.radius = colliderSize.x / 2.0f;
			characterControll.height = colliderSize.y;
			characterControll.center = new Vector3(characterControll.center.x, characterControll.center.y + characterControll.height / 2.0f + 0.0001f, characterControll.center.z);
			// The movement width, unlike the collider, uses the full move box width.
			mPreviewCtrl.生物移动碰撞宽度 = roleData.MoveBoxSize.x;

			{
				// Ground shadow sprite parented to the character, placed at local z 1 and scaled
				// down to 0.01.
				U3DSprite shadow = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "Shadow(107X40)", 10, ctrlTrans, 0, 0, 0);
				shadow.Pivot = U3DSprite.Pivot_Center;

				CharacterGroundShadow charShadow = shadow.gameObject.AddComponent<CharacterGroundShadow>();
				charShadow.CacheTrans = charShadow.transform;
				charShadow.name = "Shadow";
				charShadow.gameObject.isStatic = true;
				charShadow.图片 = shadow;
				charShadow.所属生物 = mPreviewCtrl;
				charShadow.CacheTrans.localPosition = new Vector3(0, 0, 1);
				charShadow.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
				charShadow.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
			}

			mPreviewCtrl.初始位置 = mRenderScene.CacheTrans.position + mShowPos;
			mPreviewCtrl.重播间隔 = mReplayTime;
			mPreviewCtrl.演示技能ID = mSkillID;
			mPreviewCtrl.演示技能等级 = mSkillLv;
			mPreviewCtrl.槽 = mSolt;
			mPreviewCtrl.槽索引 = mSoltIndex;
			mPreviewCtrl.重新开始 = true;
			mPreviewCtrl.CameraOffset = mFollowOffset;
		}

		public override void Update()
		{
			// Polls every frame; OnSceneLoadOvered sets mCamera, so it runs once per scene load as
			// long as the scene supplies a camera.
			if (Already)
			{
				if (null == mCamera)
				{
					OnSceneLoadOvered();
				}
			}
		}

		protected virtual void OnControllerDestory(ControllerBase sender)
		{
			// Only drops the reference when the destroyed controller is the one this preview
			// built.
			if (sender.gameObject == mController)
			{
				mController = null;
			}
		}
	}
}
