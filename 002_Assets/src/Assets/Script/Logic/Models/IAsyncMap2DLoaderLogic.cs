/*
 * The scene logic that AsyncMap2DLoader fills while it builds a 2D map: the scene's root, camera,
 * map, edge, ground blocks, controller template, transfer points and monster mappings, and the
 * resource finders; OnSceneLoaded when the map is built.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Objects;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Logic.Models
{
    public interface IAsyncMap2DLoaderLogic
    {
        Transform SceneRoot { get; set; }
        bool MainCamera { get; }
        H2DCameraBoundsController CameraController { get; set; }
        bool CreateCtrlsTemplate { get; }
        GameObject CtrlsTemplate { get; set; }
        GameObject Map2D { get; set; }
        Rect SceneEdge { get; set; }
        Vector3 WorldOffset { get; }
        Rect[] Grounds { get; set; }
        bool LoadCharaTemplate { get; }

        Dictionary<string, string> this[ResourceType t] { set; }

        void OnSceneLoaded();
        void AddInst2ChapterMapper(int iid, int cid, byte ii);
        void AddMonsterMapper(int mid, int cid, byte ii);
        void AddTransPoint(传送点类型 t, ITransPoint pt);
    }
}
