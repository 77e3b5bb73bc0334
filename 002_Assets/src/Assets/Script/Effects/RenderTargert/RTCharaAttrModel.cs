/*
 * Shows a character model of a given job in front of a background image, rendered through a
 * dedicated camera into a temporary texture. SetParams reads the settings, allocates the texture
 * and creates an RTCharaAttrModelLoader. The loader's image event leads to OnImageReady, which
 * creates the camera and marks the texture ready. Its model event leads to OnReady, which applies
 * weapon element effects and copies the loader's layer to every child. Camera and model share
 * layer 28 and an x position derived from Solt. ChangeParams rebuilds the model only when job or
 * level changes.
 */
using UnityEngine;
using Assets.Script.Loader;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.Shared;
using Assets.Script.U3DGUI;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Loader;

namespace Assets.Script.Effects.RenderTargert
{
	/// <summary>
	/// 生物属性展示
	/// </summary>
	public class RTCharaAttrModel : RenderTarget
	{
		private 职业类型 mPlayerJob = 职业类型.max;
		private int mPlayerLv = 0;
		private float mViewPortSize = 1.0f;
		private float mViewScale = 1.0f;
		private Vector3 mModelOffPos = new Vector3(0, -0.2f, 0);
		private Vector3 mModelScale = new Vector3(0.5f, 0.5f, 0.5f);
		private float mRoatY = 90;

		/// <summary>
		/// Slot number; each slot shifts both the camera and the model by 10 units along x from
		/// StartSoltPos, so Solt 2 places them at x = -9980.
		/// </summary>
		public sbyte Solt = 0;
		public float StartSoltPos = -10000.0f;

		private RTCharaAttrModelLoader mLoader;
		/// <summary>
		/// Attribute type and value pairs read by UpdateWeaponEffect; null means every element
		/// effect strength stays 0.
		/// </summary>
		private TwoData<byte, double>[] mWeaponAttrs = null;

		public RTCharaAttrModel()
			: base()
		{
		}

		public override RTClientType RTType
		{
			get
			{
				return RTClientType.chara_view_model;
			}
		}

		public override Camera SourceCamera
		{
			get
			{
				return Camera.main;
			}
		}

		public override Material CustomMaterial
		{
			get
			{
				return null;
			}
		}

		public override bool SetParams(params object[] ps)
		{
			// Ten fixed arguments in order: job, level, viewport size, view scale, model scale, Y
			// rotation, texture width and height, then viewport width and height.
			int index = 0;

			mPlayerJob = (职业类型)ps[index++];
			mPlayerLv = (int)ps[index++];
			mViewPortSize = (float)ps[index++];
			mViewScale = (float)ps[index++];
			mModelScale = (Vector3)ps[index++];
			mRoatY = (float)ps[index++];

			int tw = (int)ps[index++];
			int th = (int)ps[index++];

			int vw = (int)ps[index++];
			int vh = (int)ps[index++];
			
			// Up to two optional trailing arguments, each either a model offset Vector3 or a
			// weapon attribute array, in either order; an argument of any other type is skipped by
			// both checks and stops further reading.
			if (index < ps.Length)
			{
				if (ps[index] is Vector3)
				{
					mModelOffPos = (Vector3)ps[index++];
				}
				else if (ps[index] is TwoData<byte, double>[])
				{
					mWeaponAttrs = ps[index++] as TwoData<byte, double>[];
				}
			}
			if (index < ps.Length)
			{
				if (ps[index] is Vector3)
				{
					mModelOffPos = (Vector3)ps[index++];
				}
				else if (ps[index] is TwoData<byte, double>[])
				{
					mWeaponAttrs = ps[index++] as TwoData<byte, double>[];
				}
			}

			mTexture = RenderTargetTexture.GetTemporary(tw, th, 24);
			mTexture.Ready = false;

			InitVP();
			BuildController();

			// Unity runs the loader's Start later rather than inside AddComponent, so the aspect
			// ratio and layer set here are already in place when the loader builds its background;
			// a 400 by 300 view gives an aspect of 1.333.
			mLoader.视口宽高比 = (float)vw / (float)vh;
			mLoader.gameObject.layer = 28;

			return true;
		}

		private void CreateCamera()
		{
			if (null == mCamera)
			{
				GameObject obj = new GameObject("RTCamera");
				Camera cam = obj.AddComponent<Camera>();

				mCamera = obj.AddComponent<H2DCameraBoundsController>();
				mCamera.渲染目标 = this;
				mCamera.摄像机 = cam;
				mCamera.摄像机.CopyFrom(SourceCamera);
				mCamera.摄像机.targetTexture = Texture.Texture;
				// Renders only layer 28, which is given to the loader, its background and the
				// model.
				mCamera.摄像机.cullingMask = 1 << 28;
				mCamera.摄像机.clearFlags = CameraClearFlags.SolidColor;
				mCamera.摄像机.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
				mCamera.摄像机.orthographicSize = mViewPortSize;

				// A z of -10 puts the camera in front of the loader, which sits at z 0 on the same
				// x.
				mCamera.CacheTrans.localPosition = new Vector3(StartSoltPos + Solt * 10.0f, 0.0f, -10.0f);
			}
		}

		public override bool ChangeParams(params object[] ps)
		{
			int index = 0;

			职业类型 oldJob = mPlayerJob;
			int oldLev = mPlayerLv;
			mPlayerJob = (职业类型)ps[index++];
			mPlayerLv = (int)ps[index++];
			// Four fixed arguments (job, level, viewport size and Y rotation), then an optional
			// weapon attribute array; model offset and scale keep their earlier values.
			mViewPortSize = (float)ps[index++];
			mRoatY = (float)ps[index++];

			if (index < ps.Length && ps[index] is TwoData<byte, double>[])
			{
				mWeaponAttrs = ps[index++] as TwoData<byte, double>[];
			}
			if (null != mCamera)
			{
				mCamera.摄像机.orthographicSize = mViewPortSize;
			}

			// A job or level change rebuilds the model asynchronously, with OnReady following from
			// the loader's OnLoadOvered; otherwise the existing model is repositioned and OnReady
			// is called directly to refresh the weapon effect and layers.
			if (mPlayerJob != oldJob || mPlayerLv != oldLev)
			{
				BuildController();
			}
			else if (null != mLoader)
			{
				Transform trans = mLoader.transform;

				trans.localPosition = new Vector3(StartSoltPos + Solt * 10.0f, 0.0f, 0.0f);
				trans.localScale = new Vector3(mViewScale, mViewScale, mViewScale);
				mLoader.模型旋转 = Quaternion.Euler(0.0f, mRoatY, 0.0f);
				if (null != mLoader.Controller)
				{
					mLoader.CtrlTrans.localRotation = mLoader.模型旋转;
				}
				mLoader.gameObject.layer = 28;
				OnReady();
			}

			return true;
		}

		public override void Stop()
		{
			if (null != mLoader)
			{
				GameObject.Destroy(mLoader.gameObject);
				mLoader = null;
			}
			base.Stop();
		}

		private void BuildController()
		{
			// On the first call the loader is created and its own Start builds the model; on later
			// calls the existing loader is reused and ReBuildModel is started explicitly.
			bool isRebuild = null != mLoader;
			if (null == mLoader)
			{
				GameObject obj = new GameObject("CharaAttrModel");
				mLoader = obj.AddComponent<RTCharaAttrModelLoader>();
				mLoader.OnLoadImageOvered += OnImageReady;
				mLoader.OnLoadOvered += OnReady;
			}

			mLoader.模型缩放 = mModelScale;
			mLoader.模型偏移 = mModelOffPos;
			mLoader.模型旋转 = Quaternion.Euler(0.0f, mRoatY, 0.0f);
			RoleLuaTable.ValDesc roleData = RoleLuaTable.Inst[(int)mPlayerJob, mPlayerLv];
			// With no role row the loader keeps its previous job and animation group.
			if (null != roleData)
			{
				mLoader.职业 = (int)mPlayerJob;
				mLoader.动作组ID = roleData.AnimGroupID;
			}

			Transform trans = mLoader.transform;
			trans.localPosition = new Vector3(StartSoltPos + Solt * 10.0f, 0.0f, 0.0f);
			trans.localScale = new Vector3(mViewScale, mViewScale, mViewScale);
			trans.localRotation = SharedGlobalParams.IdentityQuat;

			if (isRebuild)
			{
				mLoader.StartCoroutine(mLoader.ReBuildModel());
			}
		}

		private void OnImageReady()
		{
			CreateCamera();

			Texture.Ready = true;
		}

		private void OnReady()
		{
			UpdateWeaponEffect();
			// The result includes the loader itself; every descendant, including the newly built
			// model and the background, gets the loader's layer so the layer-28 camera sees it.
			Transform[] trans = mLoader.GetComponentsInChildren<Transform>();
			for (int i = 0; i < trans.Length; ++i)
			{
				trans[i].gameObject.layer = mLoader.gameObject.layer;
			}
		}

		public void UpdateWeaponEffect()
		{
			H2DCharacterModelAnimation modelAni = mLoader.GetComponentInChildren<H2DCharacterModelAnimation>();
			if (null != modelAni)
			{
				double wsAtk = 0;
				double hoAtk = 0;
				double thAtk = 0;
				if (null != mWeaponAttrs)
				{
					for (int i = 0; i < mWeaponAttrs.Length; ++i)
					{
						// For each element the larger of its min and max attack values is kept;
						// for example, 最小火攻 30 and 最大火攻 50 give a fire value of 50. Values of zero
						// or below leave the total at 0, and other attribute types are ignored.
						switch ((属性项类型)mWeaponAttrs[i].First)
						{
							case 属性项类型.最小水攻:
							case 属性项类型.最大水攻:
								if(wsAtk < mWeaponAttrs[i].Second)
								{
									wsAtk = mWeaponAttrs[i].Second;
								}
								break;
							case 属性项类型.最小火攻:
							case 属性项类型.最大火攻:
								if(hoAtk < mWeaponAttrs[i].Second)
								{
									hoAtk = mWeaponAttrs[i].Second;
								}
								break;
							case 属性项类型.最小雷攻:
							case 属性项类型.最大雷攻:
								if(thAtk < mWeaponAttrs[i].Second)
								{
									thAtk = mWeaponAttrs[i].Second;
								}
								break;
						}
					}
				}

				// Jobs other than the three listed pass string.Empty.
				string prefab = string.Empty;
				switch (mPlayerJob)
				{
					case 职业类型.孙悟空:
						prefab = SharedShowStrings.孙悟空.ToString();
						break;
					case 职业类型.猪八戒:
						prefab = SharedShowStrings.猪八戒.ToString();
						break;
					case 职业类型.嫦娥:
						prefab = SharedShowStrings.嫦娥.ToString();
						break;
				}
				modelAni.UpdateAttrEffect(prefab, wsAtk, hoAtk, thAtk);
			}
		}
	}
}
