/*
 * Hosts a separately loaded 2D scene for off-screen rendering by acting as the logic module that
 * an AsyncMap2DLoader reports to. DoChangeScene sets the loading flag, clears any previous scene,
 * and creates a loader with the scene ID and a back reference to this object. The scene root, map,
 * ground rectangles and camera controller arrive through the interface setters. OnSceneLoaded
 * dereferences the root and the camera, so both must be assigned before it runs; it then parents
 * the root under this object and detaches the camera. Most other interface members are stubs that
 * return null or false and ignore assigned values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.LuaSupport;
using Assets.Script.Objects;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Effects.RenderTargert
{
    public class RenderTargetScene : MonoBehaviour, Logic.Models.IAsyncMap2DLoaderLogic
    {
        public Transform 场景Root;
        public GameObject 场景地图;
        public Rect[] 地面阻挡层;
        public Rect 场景边界 = new Rect();
        public H2DCameraBoundsController 摄像机;
        public bool 载入中;
        private Logic.Models.AsyncMap2DLoader mMapLoader;
        private Transform mCacheTrans;
        public Transform CacheTrans { get { return mCacheTrans; } }

        public Dictionary<string, string> this[Logic.Models.ResourceType t]{ get{return null;} set { } }
        public LuaDataTable.场景类型 SceneType { get { return LuaDataTable.场景类型.副本; } set { } }
        /// <summary>
        /// The getter offsets the stored bounds by the scene root's world position; the setter
        /// stores the value unchanged.
        /// </summary>
        public Rect SceneEdge { get { Vector3 srcPos = 场景Root.position; Rect _point = new Rect(srcPos.x + 场景边界.x, srcPos.y + 场景边界.y, srcPos.x + 场景边界.width, srcPos.y + 场景边界.height); return _point; } set { 场景边界 = value; } }
        public bool LoadCharaTemplate { get{return false;} }
        /// <summary>
        /// Setting the root also caches this object's transform, which WorldOffset reads, and
        /// pushes the root to local z 1000.
        /// </summary>
        public Transform SceneRoot { get { return 场景Root; } set { mCacheTrans = transform; 场景Root = value; Vector3 tPos = 场景Root.localPosition; tPos.z = 1000; 场景Root.localPosition = tPos;} }
        public Rect[] Grounds { get { return 地面阻挡层; } set { 地面阻挡层 = value; } }
        public GameObject Map2D { get { return 场景地图; } set { 场景地图 = value; } }
        public GameObject RadarMapRoot { get { return null; } set { } }
        public GameObject LocalPlayerTemplate { get {return null;} set {} }
        public bool CreateCtrlsTemplate { get { return false; } }
        public GameObject CtrlsTemplate { get { return null; } set { } }
        public bool MainCamera { get{return false;} }
        public H2DCameraBoundsController CameraController { get { return 摄像机; } set { 摄像机 = value; } }
        public Vector3 WorldOffset { get { return mCacheTrans.position; } }

        public void AddTransPoint(LuaDataTable.传送点类型 t, ITransPoint pt)
        {
        }
        public void AddMonsterMapper(int mid, int cid, byte ii)
        {
        }
        public void AddInst2ChapterMapper(int iid, int cid, byte ii)
        {
        }

        public void ClearScene()
        {
            ClearScene(false);
        }

        /// <summary>
        /// Reading materials gives per-renderer instances, which are destroyed together with their
        /// main textures before the renderers and objects themselves. Unity defers Destroy to the
        /// end of the frame.
        /// </summary>
        public void ClearScene(bool clearThis)
        {
            地面阻挡层 = null;
            if (null != 场景地图)
            {
                Renderer[] _rts = 场景地图.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < _rts.Length; i++)
                {
                    Material[] _mats = _rts[i].materials;
                    for (int j = 0; j < _mats.Length; j++)
                    {
                        Destroy(_mats[j].mainTexture);
                        Destroy(_mats[j]);
                    }
                    Destroy(_rts[i]);
                }
                Destroy(场景地图);
                场景地图 = null;
            }
            if (null != 场景Root)
            {
                Renderer[] _rts = 场景Root.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < _rts.Length; i++)
                {
                    Material[] _mats = _rts[i].materials;
                    for (int j = 0; j < _mats.Length; j++)
                    {
                        Destroy(_mats[j].mainTexture);
                        Destroy(_mats[j]);
                    }
                    Destroy(_rts[i]);
                }
                Destroy(场景Root.gameObject);
                场景Root = null;
            }
            if (null != 摄像机)
            {
                Destroy(摄像机.gameObject);
            }
            if (null != mMapLoader)
            {
                // The loader's back reference is cleared before the loader is destroyed.
                mMapLoader.场景逻辑模块 = null;
                Destroy(mMapLoader.gameObject);
            }
            // Only a call with true destroys this object; the parameterless overload keeps it for
            // reuse.
            if(clearThis)
            {
                Destroy(gameObject);
            }
            mMapLoader = null;
        }
        public void DoChangeScene(int sceneID)
        {
            载入中 = true;
            ClearScene();

            GameObject loaderobj = new GameObject("RenderSceneLoader");
            mMapLoader = loaderobj.AddComponent<Logic.Models.AsyncMap2DLoader>();
            mMapLoader.场景ID = sceneID;
            mMapLoader.场景逻辑模块 = this;
        }
        public void OnSceneLoaded()
        {
            // Forces a full garbage collection once loading finishes.
            GC.Collect();

            // Reparenting with a zero local position also resets the z of 1000 that SceneRoot set.
            场景Root.parent = transform;
            场景Root.localPosition = Vector3.zero;
            摄像机.name = "RenderTargetCamera";
            // Untagging keeps this camera from being returned as Camera.main, and setting its
            // parent to null moves it to the hierarchy root.
            摄像机.tag = "Untagged";
            摄像机.CacheTrans.parent = null;

            载入中 = false;
        }
    }
}
