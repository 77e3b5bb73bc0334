/*
 * Holds per-scene 2D map data: the scene type and the camera-lock area. Start builds SceneEdge
 * from left max x, top min y, right min x and bottom max y of four boundary colliders, so all four
 * must be assigned before the scene starts.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;

namespace Assets.Script.Logic.ViewModels
{
    public class Map2DDataViewModel : SingletonMBT<Map2DDataViewModel>
    {
        public Rect SceneEdge = new Rect(0, 0, 0, 0);
        public 场景类型 类型 = 场景类型.max;

        public Collider 摄像机锁定左边界 = null;
        public Collider 摄像机锁定右边界 = null;
        public Collider 摄像机锁定上边界 = null;
        public Collider 摄像机锁定下边界 = null;

        void Start()
        {
            SceneEdge = new Rect(摄像机锁定左边界.collider.bounds.max.x, 摄像机锁定上边界.collider.bounds.min.y,
                                摄像机锁定右边界.collider.bounds.min.x, 摄像机锁定下边界.collider.bounds.max.y);
        }
    }
}
