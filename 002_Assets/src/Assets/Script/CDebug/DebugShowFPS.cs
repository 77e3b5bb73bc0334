/*
 * Debug helper that measures the frame rate over a configurable interval and writes it as text to
 * a label under the debug info panel. In Start it destroys its own game object when the TCP
 * network is already connected, so it only stays alive while offline. OnAddTestChara cycles the
 * local player's job through 0, 1 and 2 and rebuilds whichever main UI fits the current scene
 * type. OnRemoveTestChara destroys the spawned copy of the test prefab, or closes the network
 * connection when no prefab is assigned.
 */
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Logic.Models;
using Assets.Script.Logic.ViewModels;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.CDebug
{
	public class DebugShowFPS : MonoBehaviour
	{
		public GameObject 测试刷怪;

		public GameObject 调试信息面板;

		public bool 显示FPS = true;

		public float FPS更新间隔 = 1f;

		/// <summary>
		/// A Vector2 is assigned to a Vector3 field, so z becomes 0.
		/// </summary>
		public Vector3 场景尺寸 = new Vector2(1500, 1300);

		/// <summary>
		/// Starts at 2 and is only changed here by OnRemoveTestChara, which lowers it by one per
		/// destroyed creature.
		/// </summary>
		private int mCreatureCount = 2;

		private int mFrames;

		private float mFPSTimer;

		private float mFPS;

		/// <summary>
		/// 最近一个更新间隔内的帧率
		/// </summary>
		public float FPS
		{
			get { return mFPS; }
		}

		/// <summary>
		/// Frames and elapsed time accumulate until the interval is reached, then FPS = frames /
		/// elapsed. Example: 58 frames over 1.02 s gives 56.86, shown as "FPS:56.9" by the "f1"
		/// format; both counters then restart from zero.
		/// </summary>
		private void Update()
		{
			++mFrames;
			mFPSTimer += Time.deltaTime;
			if (mFPSTimer < FPS更新间隔)
				return;
			mFPS = mFrames / mFPSTimer;
			mFrames = 0;
			mFPSTimer = 0f;
			if (显示FPS && null != 调试信息面板)
			{
				UILabel label = 调试信息面板.GetComponentInChildren<UILabel>();
				if (null != label)
					label.text = "FPS:" + mFPS.ToString("f1");
			}
		}

		private void Start()
		{
			// Destroying the object here also stops Update, so no FPS label is written while
			// connected.
			if (AutoSingleT<TcpIPNetwork>.Inst.Connected)
			{
				DestroyObject(gameObject);
				return;
			}
		}

		private void OnAddTestChara()
		{
			// Wraps after job 2, so the sequence is 0 → 1 → 2 → 0.
			var newJobt = LocalPlayer.Inst.Job + 1;
			if (newJobt > 2)
				newJobt = 0;
			LocalPlayer.Inst.ChangeJob(newJobt);
			// Removes the current main UI, fighting or non-fighting, so the reload below rebuilds
			// it for the new job.
			var transfrom = SingletonMBT<NGUI2DRootPanel>.Inst.transform.FindChild(界面类型.战斗主界面.ToString());
			if (null == transfrom)
				transfrom = SingletonMBT<NGUI2DRootPanel>.Inst.transform.FindChild(界面类型.非战斗主界面.ToString());
			if (null != transfrom)
				DestroyObject(transfrom.gameObject);
            // The in-scene model wins when present; otherwise the 2D map view model supplies the
            // scene type.
            LuaDataTable.场景类型 type = LuaDataTable.场景类型.max;
            if (null != InSceneLogicModel.Inst)
                type = InSceneLogicModel.Inst.类型;
            else
                type = SingletonMBT<Map2DDataViewModel>.Inst.类型;
			if (LuaDataTable.场景类型.非战斗场景 == type)
				SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
			else
				SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
		}

		private void OnRemoveTestChara()
		{
			if (null != 测试刷怪)
			{
				// Spawned creatures are looked up by the prefab name with a leading underscore.
				var createture = GameObject.Find(string.Format("_{0}", 测试刷怪.name));
				if (null != createture)
				{
					DestroyObject(createture);
					--mCreatureCount;
				}
			}
			else
			{
				AutoSingleT<TcpIPNetwork>.Inst.Close(true);
			}
		}
	}
}
