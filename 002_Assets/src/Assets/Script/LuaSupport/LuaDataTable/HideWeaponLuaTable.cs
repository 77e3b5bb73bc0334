/*
 * Reads hidden-weapon behaviour rows keyed by weapon id and level. A row holds a resource id, a
 * launch delay, a movement mode and a return mode, followed by offsets, a collision box and a move
 * distance converted through ReadPixel2U3DNumber. After these come a block flag, a property block,
 * gravity, a hit effect and hit sounds. The ValDesc accessors turn these raw values into Unity
 * vectors and flags, and the property indexer forwards to the embedded PropDataBase.
 */
using UnityEngine;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class HideWeaponLuaTable : LuaTableReader<HideWeaponLuaTable, HideWeaponLuaTable.KeyDesc, HideWeaponLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.HideWeapon;

        public HideWeaponLuaTable()
        {
        }

        public static HideWeaponLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.HideWeapon] as HideWeaponLuaTable;
            }
        }

        /// <summary>
        /// Returns null when no row exists for this id and level pair.
        /// </summary>
        public ValDesc this[int id, int lvl]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id, lvl);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc val = mTableDatas[k];
                return val;
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Both are -1 until Init reads them.
            /// </summary>
            int id = -1, lv = -1;

            public KeyDesc()
            {
            }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count
            {
                get { return 2; }
            }

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber(ps[1].V, out lv))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                // Packs the pair into one int, so id 3 with level 2 gives 30002. Pairs stay
                // distinct only while lv is between 0 and 9999 and id*10000 fits in an int.
                mHashCode = id * 10000 + lv;
            }

            /// <summary>
            /// Overwrites and returns the shared key, which must not be stored.
            /// </summary>
            internal static KeyDesc GenKey(int id, int lv)
            {
                CackeKey.id = id; CackeKey.lv = lv;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            int res = -1;
            float delay;
            暗器运动模式 moveMode;
            byte backMode;
            float offsetX, offsetY, g,
                boxWidth, boxHeight,
                moveDist;
            byte keepBlock;

            PropDataBase propData = new PropDataBase();
            string beAttackEffect = string.Empty;

            int[] beAttackSound;

            public ValDesc()
            {
            }

            /// <summary>
            /// This is larger than the 13 values Init reads itself, because propData.ReadLuaData
            /// takes further values from the same array.
            /// </summary>
            public override int Count
            {
                get { return 42; }
            }

            /// <summary>
            /// Reads fields strictly in column order through the shared index. Any failed read
            /// returns false at once and leaves the later fields at their defaults.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int index = 0;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out res))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber2Float_MS(ps[index++].V, out delay))
                {
                    return false;
                }
                int md = 0;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out md))
                {
                    return false;
                }
                moveMode = (暗器运动模式)md;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out backMode))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out offsetX))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out offsetY))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out boxWidth))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out boxHeight))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out moveDist))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out keepBlock))
                {
                    return false;
                }
                // Advances index past the property values it reads, so g, the hit effect and the
                // sound array are read from wherever it stops.
                if (!propData.ReadLuaData(ps, ref index))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out g))
                {
                    return false;
                }
                beAttackEffect = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                // Only a null result from ReadNumberArray fails the row.
                if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out beAttackSound) == null)
                {
                    return false;
                }
                return true;
            }

            public int ResID
            {
                get { return res; }
            }

            public float Delay
            {
                get { return delay; }
            }

            public Vector3 BoxSize
            {
                get
                {
                    // Depth is fixed at 1.
                    return new Vector3(boxWidth, boxHeight, 1);
                }
            }

            public Vector3 OffPos
            {
                get
                {
                    // offsetY is negated, so a stored value of 0.5 gives Y = -0.5; Z is 0.
                    return new Vector3(offsetX, -offsetY);
                }
            }

            /// <summary>
            /// Uses the same negation as OffPos.
            /// </summary>
            public float OffsetY
            {
                get { return -offsetY; }
            }

            public float MoveDist
            {
                get { return moveDist; }
            }

            public bool KeepCollider
            {
                // Only the value 1 enables it; any other value, including 2, is false.
                get { return keepBlock == 1; }
            }

            public float Grivaty
            {
                get { return g; }
            }

            public 暗器运动模式 MoveMode
            {
                get { return moveMode; }
            }

            /// <summary>
            /// Any nonzero backMode counts as a return, but only 1 means following, so 2 is a
            /// return without following.
            /// </summary>
            public bool IsBackMode { get { return backMode != 0; } }
            public bool IsFollowBackMode { get { return backMode == 1; } }
            public string BeAttackEffect { get { return beAttackEffect; } }

            public int[] BeAttackSound { get { return beAttackSound; } }

            /// <summary>
            /// Reads a property value from the embedded PropDataBase that Init filled.
            /// </summary>
            public double this[属性项类型 t]
            {
                get { return propData.ValueWithProp(t); }
            }
        }
        
    }
}
