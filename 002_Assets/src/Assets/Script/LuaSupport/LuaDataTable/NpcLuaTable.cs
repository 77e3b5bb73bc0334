/*
 * Reads the NPC table and keeps a reverse index from function code to NPC IDs. Each row yields an
 * ID key and eleven columns: name, animation group, model, image, half-body, rotation, movement
 * box, head height, function codes and dialog lines. As each row is loaded, OnDataLoaded adds its
 * ID under every function code it lists. Lookups go by NPC ID, or by Npc功能类型 cast to byte to match
 * the index keys. Quest data is not read from Lua and is only added later through AddTask.
 */
using System;
using System.Collections.Generic;
using UniLua;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class NpcLuaTable : LuaTableReader<NpcLuaTable, NpcLuaTable.KeyDesc, NpcLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Npc;

        
        /// <summary>
        /// Maps a function code to the IDs of NPCs that offer it; filled only by OnDataLoaded, and
        /// no ID is repeated within a list.
        /// </summary>
        Dictionary<byte, List<int>> mNpcFuncMapper = new Dictionary<byte, List<int>>();
        public NpcLuaTable() : base() { }
        public static NpcLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Npc] as NpcLuaTable;
            }
        }

        /// <summary>
        /// Example: NPC 7 with functions {3, 3, 5} and then NPC 9 with {3} leave 3 → [7, 9] and 5 →
        /// [7]. A row whose function array is null adds nothing.
        /// </summary>
        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            if (d.Functions != null)
            {
                for (int i = 0; i < d.Functions.Length; i++)
                {
                    if (!mNpcFuncMapper.ContainsKey(d.Functions[i]))
                    {
                         mNpcFuncMapper.Add(d.Functions[i],new List<int>{k.id});
                    }
                    else if (!mNpcFuncMapper[d.Functions[i]].Contains(k.id))
                    {
                        mNpcFuncMapper[d.Functions[i]].Add(k.id);
                    }
                }
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // The shared static key is rewritten on each call, so it must not be kept; unknown
                // IDs return null.
                KeyDesc k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                else
                {
                    ValDesc desc = mTableDatas[k];
                    return desc;
                }
            }
        }

        public List<int> this[Npc功能类型 t]
        {
            get
            {
                // When no NPC has this function, the indexer returns null rather than an empty
                // list.
                if (!mNpcFuncMapper.ContainsKey((byte)t))
                {
                    return null;
                }
                else
                {
                    // Returns the stored list itself, so changes made by the caller alter the
                    // index.
                    return mNpcFuncMapper[(byte)t];
                }
            }
        }
        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Stays -1 until Init reads an integer ID; OnDataLoaded reads this field directly to
            /// build the function index.
            /// </summary>
            internal int id = -1;
            public KeyDesc() : base() { }
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = id;
            }
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string name = string.Empty;
            internal int anim = 0;
            int modelID = 0;
            internal int image = 0;
            internal int helfBody = 0;
            float roatY;
            float moveBoxWidth;
            float moveBoxHeight;
            float headHeight;
            byte[] actions;
            string[] dialogs;
            Dictionary<int,byte> taskData = new Dictionary<int,byte>();
            public ValDesc() : base() { }
            /// <summary>
            /// Eleven columns, with the function codes and dialog lines as the last two; taskData
            /// is not one of them.
            /// </summary>
            public override int Count { get { return 11; } }

            public override bool Init(StkId[] ps)
            {
                // Each numeric read makes Init return false at the first bad column, but the
                // function and dialog arrays are read without a check.
                int n = 0;
                name = LuaDataReadHelper.ReadUtf8String(ps[n++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out anim))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out modelID))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out image))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out helfBody))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<float>(ps[n++].V, out roatY))
                {
                    return false;
                }
                // These three sizes go through ReadPixel2U3DNumber instead of ReadNumber.
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[n++].V, out moveBoxWidth))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[n++].V, out moveBoxHeight))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[n++].V, out headHeight))
                {
                    return false;
                }

                actions = LuaDataReadHelper.ReadNumberArray<byte>(ps[n++].V, out actions);
                dialogs = LuaDataReadHelper.ReadStringArray(ps[n++].V);

                return true;
            }

            public string Name { get { return name; } }
            public int ModelID { get { return modelID; } }
            public int AnimGroupID { get { return anim; } }
            public float RoatY { get { return roatY; } }
            /// <summary>
            /// Built from the two stored floats on every access.
            /// </summary>
            public Vector2 MoveBoxSize { get { return new Vector2(moveBoxWidth, moveBoxHeight); } }

            public float HeadHeight { get { return headHeight; } }
            public byte[] Functions { get { return actions; } }
            public string[] Dialogs { get { return dialogs; } }
            /// <summary>
            /// Returns the live dictionary, keyed by quest ID with the byte value given to AddTask.
            /// </summary>
            public Dictionary<int,byte> TaskData { get { return taskData; } }
            /// <summary>
            /// A repeated quest ID logs a warning with the NPC name and ID and keeps the first byte
            /// value; otherwise the pair is added.
            /// </summary>
            public void AddTask(int id,byte times)
            {
                if(taskData.ContainsKey(id))
                {
                    Debug.LogWarning("同一NPC身上出现相同ID的任务:"+Name+","+id);
                }
                else
                {
                    taskData.Add(id,times);
                }
            }
        }
    }
}
