/*
 * Reads floating combat text styles keyed by 事件特效类型. A row either names an image format or gives a
 * font size, chosen by whether the image column is empty. It may also carry a 0–255 RGB or RGBA
 * color, which is converted to Unity's 0–1 range. Lookups reuse one shared key instance.
 */
using System;
using UnityEngine;
using UniLua;
using Assets.Script.Events;
using Assets.Script.UIHlp;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class FloatingTextLuaTable : LuaTableReader<FloatingTextLuaTable, FloatingTextLuaTable.KeyDesc, FloatingTextLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.FloatingText;

        public FloatingTextLuaTable()
        {
        }

        public static FloatingTextLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.FloatingText] as FloatingTextLuaTable;
            }
        }

        /// <summary>
        /// Returns null when no style exists for t.
        /// </summary>
        public ValDesc this[事件特效类型 t]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(t);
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
            事件特效类型 type = 事件特效类型.max;

            public KeyDesc()
            {
            }

            /// <summary>
            /// A shared key that every GenKey call overwrites; the returned instance must be used
            /// at once and never stored.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count
            {
                get { return 1; }
            }

            public override bool Init(StkId[] ps)
            {
                int type = 0;
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out type))
                {
                    return false;
                }
                this.type = (事件特效类型)type;
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                mHashCode = (int)type;
            }

            internal static KeyDesc GenKey(事件特效类型 type)
            {
                CackeKey.type = type;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string imageFormat = string.Empty;
            int fontSize = 0;
            动态字体类型 fontType = 动态字体类型.max;
            Vector2 size = Vector2.zero;

            bool hasColor;
            Color color = Color.white;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 4; }
            }

            /// <summary>
            /// Reads four values in order: image format, font type name, then size or font size,
            /// then color. The first column decides the third: with no image format the third is a
            /// font size, and a non-number fails the row; otherwise the third is a two-number size.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int index = 0;
                imageFormat = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string typ = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                if (!string.IsNullOrEmpty(typ))
                {
                    // Parses the font type by enum member name, and an unknown name makes
                    // Enum.Parse throw. An empty column leaves the default, max.
                    fontType = (动态字体类型)System.Enum.Parse(typeof(动态字体类型),typ);
                }
                if (string.IsNullOrEmpty(imageFormat))
                {
                    if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out fontSize))
                    {
                        return false;
                    }
                }
                else
                {
                    float[] sz;
                    sz = LuaDataReadHelper.ReadNumberArray(ps[index++].V, out sz);
                    // Only an array of exactly two numbers sets Size; any other length leaves it
                    // at zero.
                    if (sz.Length==2)
                    {
                        size.x = sz[0];
                        size.y = sz[1];
                    }
                }
                float[] cs;
                cs = LuaDataReadHelper.ReadNumberArray(ps[index++].V, out cs);
                // Each component is divided by 255, so [255, 128, 0] gives (1, 0.502, 0), with
                // alpha left at 1 from Color.white. Fewer than three numbers keeps white and
                // leaves HasColor false.
                if (cs.Length >=3)
                {
                    color.r = cs[0] / 255.0f;
                    color.g = cs[1] / 255.0f;
                    color.b = cs[2] / 255.0f;
                    if (cs.Length == 4)
                    {
                        // Alpha is read only when exactly four numbers are given.
                        color.a = cs[3] / 255f;
                    }
                    hasColor = true;
                }
                return true;
            }

            public string ImageFormat
            {
                get { return imageFormat; }
            }

            public 动态字体类型 FontType
            {
                get { return fontType; }
            }

            public int FontSize
            {
                get { return fontSize; }
            }

            public Vector2 Size
            {
                get { return size; }
            }

            public bool HasColor
            {
                get { return hasColor; }
            }

            public Color Color
            {
                get { return color; }
            }
        }
    }
}
