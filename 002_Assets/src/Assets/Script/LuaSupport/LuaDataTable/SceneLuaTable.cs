/*
 * Reads the scene table, keyed by a single scene id. Each row gives a name, a load type, a list of
 * music ids, a folder and an arena name. OnDataLoaded also builds a name-to-id map, so one indexer
 * finds scenes by id and the other by name. AllSceneNames lists a filtered subset of the names.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SceneLuaTable : LuaTableReader<SceneLuaTable, SceneLuaTable.KeyDesc, SceneLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Scene;
        /// <summary>
        /// Filled in OnDataLoaded; when names repeat, the first row with that name wins.
        /// </summary>
        Dictionary<string, int> mNameToIDs = new Dictionary<string, int>();
        public SceneLuaTable()
        {
        }

        public static SceneLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Scene] as SceneLuaTable;
            }
        }

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // A duplicate name is logged as an error and skipped, leaving the earlier id mapped to
            // that name.
            if (mNameToIDs.ContainsKey(d.Name))
            {
                Debug.LogError("载入场景表时发现同名的场景:" + d.Name + "(" + k.id + ")");
                return;
            }
            mNameToIDs.Add(d.Name, k.id);
        }

        public ValDesc this[int sceneID]
        {
            get
            {
                // Uses the shared cached key, so the lookup must follow GenKey immediately.
                var k = KeyDesc.GenKey(sceneID);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                ValDesc ret = mTableDatas[k];
                return ret;
            }
        }

        /// <summary>
        /// Returns -1 for an unknown name instead of throwing.
        /// </summary>
        public int this[string name]
        {
            get
            {
                if (!mNameToIDs.ContainsKey(name))
                    return -1;

                return mNameToIDs[name];
            }
        }

        public string[] AllSceneNames
        {
            get 
            {
                List<string> names = new List<string>();

                // Only scenes whose id is at least this value are listed; lower ids are left out.
                int beginTest = 91;
                // Names follow the dictionary's key enumeration order, not id order, and a new
                // array is built on each access.
                foreach (KeyDesc key in mTableDatas.Keys)
                {
                    ValDesc value = mTableDatas[key];
                    if (key.id >= beginTest)
                    {
                        names.Add(value.Name);
                    }
                }

                return names.ToArray();
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            public KeyDesc()
            {
            }

            void GenHashCode()
            {
                mHashCode = id;
            }
            static KeyDesc CackeKey = new KeyDesc();
            /// <summary>
            /// Overwrites and returns the one static key, whose hash is just the id.
            /// </summary>
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public override int Count
            {
                get { return 1; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            int[] musics;
            string sceneName = string.Empty;
            sbyte loadType = -1;
            string folder = string.Empty;
            string arenaName = string.Empty;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 5; }
            }

            /// <summary>
            /// Reads five columns: name, load type, music array, folder and arena name. Only the
            /// load type and the music array are checked, and ReadNumberArray returning null
            /// rejects the row.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0;
                sceneName = LuaDataReadHelper.ReadUtf8String(ps[index++].V);

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out loadType))
                    return false;

                if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out musics) == null)
                    return false;

                folder = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                arenaName = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                return true;
            }

            public string Name { get { return sceneName; } }
            /// <summary>
            /// Load type 1 marks a UI page scene; the default -1 and every other value do not.
            /// </summary>
            public bool IsUIPageScene { get { return loadType == 1; } }
            public int[] Musics { get { return musics; } }
            public string Folder { get { return folder; } }
            public string ArenaName { get { return arenaName; } }
        }
    }
}
