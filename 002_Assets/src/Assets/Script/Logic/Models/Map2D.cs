/*
 * Plain data holders for one 2D map: image blocks with layer, image name and transform, ground
 * rectangles, box volumes, teleport points, monster and NPC spawn points, and typed bind points
 * with three string values. Each class holds only public fields with defaults and a constructor
 * that copies its arguments into them, with no checks or other logic.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 记录2D地图的图片属性
    /// </summary>
    public class Map2DImageBlock
    {
        public int layer = 0;
        public string imageName = string.Empty;
        public bool isPacker = false;

        public Vector3 pos = Vector3.zero;
        public Vector3 scale = Vector3.one;
        public Vector2 size = Vector2.zero;        // 地图上该图片块的大小

        /// <summary>
        /// Leaves size at zero; the other constructor is the one that records a size.
        /// </summary>
        public Map2DImageBlock(int l, bool pak, string f, Vector3 p, Vector3 s)
        {
            layer = l;
            isPacker = pak;
            imageName = f;
            pos = p;
            scale = s;
        }
        /// <summary>
        /// Always sets isPacker to false and is the only constructor that sets size.
        /// </summary>
        public Map2DImageBlock(int l, string f, Vector3 p, Vector3 s, Vector2 sz)
        {
            layer = l;
            isPacker = false;
            imageName = f;
            pos = p;
            scale = s;
            size = sz;
        }
    }

    /// <summary>
    /// 记录2D地表层的属性
    /// </summary>
    public class Map2DGroundBlock
    {
        /// <summary>
        /// Starts as an empty rectangle at the origin until the constructor replaces it.
        /// </summary>
        public Rect rc = new Rect(0, 0, 0, 0);

        public Map2DGroundBlock(Rect r)
        {
            rc = r;
        }
    }

    /// <summary>
    /// 记录2DBox层的属性
    /// </summary>
    public class Map2DBoxBlock
    {
        public Vector3 pos = Vector3.zero;
        public Vector3 scale = Vector3.one;

        public Map2DBoxBlock(Vector3 p, Vector3 s)
        {
            pos = p;
            scale = s;
        }
    }

    /// <summary>
    /// 记录2D地图传送点的属性
    /// </summary>
    public class Map2DTPBlock
    {
        /// <summary>
        /// Defaults to max until the constructor assigns the given type.
        /// </summary>
        public 传送点类型 tt = 传送点类型.max;
        public int tid = 0;
        public string name = string.Empty;

        public Vector3 pos = Vector3.zero;
        public Vector3 scale = Vector3.one;

        public Map2DTPBlock(传送点类型 t, int id, string n, Vector3 p, Vector3 s)
        {
            tt = t;
            tid = id;
            name = n;
            pos = p;
            scale = s;
        }
    }

    /// <summary>
    /// 怪点 相关属性
    /// </summary>
    public class Map2DBPBlock
    {
        // 怪点 位置坐标
        public Vector3 pos = Vector3.zero;

        public Map2DBPBlock(Vector3 p)
        {
            pos = p;
        }

    }

    /// <summary>
    /// 怪点 相关属性
    /// </summary>
    public class Map2DMonsterBlock
    {
        /// <summary>
        /// Defaults to 1, but the only constructor always overwrites it.
        /// </summary>
        public int modelID = 1;
        // 怪点 位置坐标
        public Vector3 pos = Vector3.zero;

        public Map2DMonsterBlock(int id, Vector3 p)
        {
            modelID = id;
            pos = p;
        }

    }

    /// <summary>
    /// NPC 相关属性
    /// </summary>
    public class Map2DNPCBlock
    {
        // NPC Id
        public int modelID = 1;
        // NPC 位置坐标
        public Vector3 pos = Vector3.zero;

        /// <summary>
        /// Defaults to 1, but the only constructor always overwrites it.
        /// </summary>
        public Map2DNPCBlock(int id, Vector3 p)
        {
            modelID = id;
            pos = p;
        }
    }

    /// <summary>
    /// 绑定点的 属性
    /// </summary>
    public class Map2DBindBlock
    {
        /// <summary>
        /// value1 to value3 are kept as raw strings; nothing in this class parses them.
        /// </summary>
        public 场景绑点类型 type = 场景绑点类型.max;
        public string value1 = string.Empty;
        public string value2 = string.Empty;
        public string value3 = string.Empty;

        public Vector3 pos = Vector3.zero;
        public Vector3 scale = Vector3.one;

        public Map2DBindBlock(场景绑点类型 t, string val1, string val2, string val3, Vector3 p, Vector3 s)
        {
            type = t;
            value1 = val1;
            value2 = val2;
            value3 = val3;

            pos = p;
            scale = s;
        }
    }

}
