/*
 * A MonoBehaviour that loads a background image and a character model beneath itself and reports
 * progress through two events. Start requests the background texture, whose callback builds a quad
 * stretched by 视口宽高比 and raises OnLoadImageOvered. It then runs the BuildController coroutine to
 * completion before raising OnLoadOvered; ReBuildModel repeats only the model part. Update
 * rewrites the model's position, scale and rotation from the public fields every frame, so callers
 * change those fields rather than the transform.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.UIView.Loader;
using Assets.Script.Loader;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Controllers;
using Assets.Script.Shared;

namespace Assets.Script.Effects.RenderTargert
{
	public class RTCharaAttrModelLoader : MonoBehaviour
	{
		public delegate void EventHandler();

		#region
		public event EventHandler OnLoadImageOvered;
		public event EventHandler OnLoadOvered;
		#endregion

		public int 职业 = 0;
		public int 动作组ID = 0;
		public GameObject Controller = null;
		public float 视口宽高比;
		public Vector3 模型缩放 = Vector3.one;
		public Vector3 模型偏移 = Vector3.zero;
		public Quaternion 模型旋转 = SharedGlobalParams.IdentityQuat;
		public string 背景图文件名 = "CharacterViewBg.jpg";

		private Transform mCtrlTrans;
		private Material mBgMat;

		/// <summary>
		/// Cached transform of Controller; returns null while no model is loaded.
		/// </summary>
		public Transform CtrlTrans
		{
			get
			{
				if (null == Controller)
				{
					return null;
				}
				if (null == mCtrlTrans)
				{
					mCtrlTrans = Controller.transform;
				}
				return mCtrlTrans;
			}
		}
		private IEnumerator Start()
		{
			UIResourceManager.LoadTexture(背景图文件名, OnImageLoaded);
			// The texture request is not waited on, so the two events can be raised in either
			// order.
			yield return StartCoroutine(BuildController());
			if (null != OnLoadOvered)
			{
				OnLoadOvered.Invoke();
			}
		}

		private bool OnImageLoaded(Texture tex)
		{
			Texture2D bgTex = tex as Texture2D;
			tex.anisoLevel = 9;
			// Point filtering and clamp wrapping are set for the background, then the texture is
			// compressed with the high-quality option.
			tex.filterMode = FilterMode.Point;
			tex.wrapMode = TextureWrapMode.Clamp;
			bgTex.Compress(true);

			Shader shader = Shader.Find("Custom/Sprites/Background");
			Material mat = new Material(shader);
			mat.hideFlags = HideFlags.DontSave;
			mBgMat = mat;

			mat.mainTexture = tex;
			mat.renderQueue = 2000;

			GameObject obj = new GameObject("CharaViewBG");
			// Copies the loader's layer, which RTCharaAttrModel sets to 28 before this runs.
			obj.layer = gameObject.layer;
			obj.isStatic = true;
			Transform trans = obj.transform;
			trans.parent = transform;
			// Placed at local z 1, behind the model, and stretched on x by the aspect ratio.
			trans.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
			trans.localScale = new Vector3(视口宽高比, 1.0f, 1.0f);

			MeshFilter filter = obj.AddComponent<MeshFilter>();
			MeshRenderer renderer = obj.AddComponent<MeshRenderer>();

			filter.mesh = ModelResourceManager.GetSharedGlobalMesh("RT_CharacterBG");
			renderer.material = mat;

			if (null != OnLoadImageOvered)
			{
				OnLoadImageOvered.Invoke();
			}
			return true;
		}

		private void Update()
		{
			if (null == CtrlTrans)
			{
				return;
			}
			CtrlTrans.localPosition = 模型偏移;
			CtrlTrans.localScale = 模型缩放;
			CtrlTrans.localRotation = 模型旋转;
		}

		public IEnumerator ReBuildModel()
		{
			yield return StartCoroutine(BuildController());
			if (null != OnLoadOvered)
			{
				OnLoadOvered.Invoke();
			}
		}

		private IEnumerator BuildController()
		{
			// destroy old model first
			if (null != Controller)
			{
				GameObject.Destroy(Controller);
			}
			// Always looks up level 1 for the job, whatever level RTCharaAttrModel was given.
			RoleLuaTable.ValDesc data = RoleLuaTable.Inst[职业, 1];

			if (data == null)
			{
				Debug.LogError("创建本地玩家失败, 未知的角色：" + 职业.ToString() + ", " + 1.ToString());
			}
			else
			{
				ModelLuaTable.ValDesc modelData = ModelLuaTable.Inst[data.ModelID];
				if (null != modelData)
				{
					ModelResourceManager modelMgr = ModelResourceManager.FindManager();
					H2DPlayerController ctrl = modelMgr.LoadCharaModel<H2DPlayerController>(modelData.PrefabModelName, modelData.ModelName, modelData.Scale, null, true);
					if (null != ctrl)
					{
						// Waits one frame at a time until the manager has produced the model
						// object.
						while (null == ctrl.模型对象)
						{
							yield return 0;
						}
						ctrl.模型对象.transform.parent = transform;
						// Only the model object is kept: it is moved under this loader, taken off
						// the manager's used list and detached from the wrapper controller, which
						// is then destroyed.
						Controller = ctrl.模型对象;
						modelMgr.RemoveFormUsedList(ctrl.模型对象);
						ctrl.模型对象 = null;
						GameObject.Destroy(ctrl.gameObject);

						CtrlTrans.localPosition = 模型偏移;
						CtrlTrans.localScale = 模型缩放;
						CtrlTrans.localRotation = 模型旋转;

						Controller.layer = 28;

						// Plays the first idle animation on loop at its first configured speed;
						// the clip name is the model name, '@', the animation name and '_1', and
						// nothing plays if that clip is absent.
						AnimationLuaTable.ValDesc animData = AnimationLuaTable.Inst[AnimType.待机1, 动作组ID];

						if (null != animData)
						{
							string idelName = modelData.ModelName + "@" + animData.name + "_1";
							Animation anim = Controller.GetComponentInChildren<Animation>();
							if (null != anim)
							{
								AnimationState state = anim[idelName];
								if (null != state)
								{
									state.wrapMode = WrapMode.Loop;
									state.speed = animData.Speed[0];
									anim.clip = anim.GetClip(idelName);
									anim.Play(idelName);
								}
							}
						}
					}
				}
			}
		}

		private void OnDestroy()
		{
			// Releases the background material and asks the UI resource manager to drop the
			// texture by its file name.
			if (null != mBgMat)
			{
				Destroy(mBgMat);
			}
			if (null != UIResourceManager.Inst)
			{
				UIResourceManager.Inst.RemoveTexture(背景图文件名);
			}
		}
	}
}
