/*
 * Reads the model table from Lua rows and serves rows by model ID. Each row becomes a KeyDesc
 * built from one column and a ValDesc built from six, which the base reader keeps in mTableDatas.
 * The indexer finds a row by filling a shared static key with the wanted ID. ValDesc builds a
 * prefab name on request from the stored name, model number and texture number.
 */
using UniLua;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class ModelLuaTable : LuaTableReader<ModelLuaTable, ModelLuaTable.KeyDesc, ModelLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Model;
        public ModelLuaTable() : base() { }
        public static ModelLuaTable Inst
        {
            get
            {
                // The `as` cast yields null when the entry registered under Model is not a
                // ModelLuaTable.
                return LuaDataTableProxy.Inst[LuaTableType.Model] as ModelLuaTable;
            }
        }

        public ValDesc this[int modelID]
        {
            get
            {
                // GenKey returns the same static instance on every call, overwritten with this ID,
                // so the key is used only for this lookup and is never stored.
                KeyDesc k = KeyDesc.GenKey(modelID);
                // A missing ID returns null instead of throwing, so callers must check the result.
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

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id;
            public KeyDesc(): base() { }
            /// <summary>
            /// Scratch key reused by GenKey so lookups allocate nothing; each call overwrites its
            /// id and hash.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            /// <summary>
            /// Reads the ID from the first column; on a non-integer value it returns false and
            /// leaves the hash unset.
            /// </summary>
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
                // The hash is the ID itself, so ID 42 hashes to 42.
                mHashCode = id;
            }
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public int ModelID { get { return id; } }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string modelName = string.Empty;
            int modelNum = 0;
            int textureNum = 0;
            float scale = 1;
            Vector3 bodyOPRate =Vector3.zero;
            Vector3 randomRadius =Vector3.zero;
            public ValDesc(): base() { }
            /// <summary>
            /// Six columns in order: name, model number, texture number, scale, body offset vector
            /// and radius vector.
            /// </summary>
            public override int Count { get { return 6; } }

            public override bool Init(StkId[] ps)
            {
                // n walks the columns in the order Count declares. A failed read returns false at
                // once, leaving earlier fields set and later ones at their defaults (scale 1,
                // vectors zero).
                int n = 0;
                modelName = LuaDataReadHelper.ReadUtf8String(ps[n++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out modelNum))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out textureNum))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<float>(ps[n++].V, out scale))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadU3DVector3(ps[n++].V, out bodyOPRate))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DVector3(ps[n++].V, out randomRadius))
                {
                    return false;
                }
                return true;
            }

            public string ModelName { get { return modelName; } }
            public int TextureNum { get { return textureNum; } }
            public string PrefabModelName
            {
                get
                {
                    // Zero or negative numbers count as absent. With name "hero", model 2 and
                    // texture 3 the result is "hero2_3". Texture only gives "hero_3", model only
                    // gives "hero2", and neither gives "hero".
                    if (textureNum > 0 && modelNum > 0)
                    {
                        return string.Format("{0}{1}_{2}", modelName, modelNum,textureNum);
                    }
                    else if (textureNum > 0)
                    {
                        return string.Format("{0}_{1}", modelName, textureNum);
                    }
                    else if (modelNum>0)
                    {
                        return modelName + modelNum;
                    }
                    return modelName;
                }
            }
            public float Scale { get { return scale; } }
            public Vector3 BodyOPRate { get { return bodyOPRate; } }
            public Vector3 BodyRadius { get { return randomRadius; } }
        }
    }


}
