/*
 * Reads the music table, where each Lua row gives an integer ID key and eight columns. The columns
 * are a track's source, two delays, pitch, fade time, loop flag, volume and fade-out volume.
 * Integer time columns are scaled by 0.001 as they are read. The indexer finds rows through a
 * shared static key whose hash is the ID.
 */
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class MusicLuaTable : LuaTableReader<MusicLuaTable, MusicLuaTable.KeyDesc, MusicLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Music;
        public MusicLuaTable() : base() { }
        public static MusicLuaTable Inst
        {
            get
            {
                // The cast yields null when the entry registered under Music is another type.
                return LuaDataTableProxy.Inst[LuaTableType.Music] as MusicLuaTable;
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // GenKey overwrites one shared instance, so the key is valid only for this lookup;
                // unknown IDs return null.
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

        public class KeyDesc : LuaTableKeyValue
        {
            int id;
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
                // The hash is the ID itself, which the base reader's storage relies on to find the
                // row.
                mHashCode = id;
            }
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public int ID { get { return id; } }
        }

        public class ValDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Defaults (pitch 1, volume 1, fade-out volume 0.1, no loop) remain for every column
            /// after a failed read, since Init stops at the first failure.
            /// </summary>
            string source = string.Empty;
            float delay1;
            float delay2;
            float pitch = 1;
            float fade;
            bool loop = false;
            float volume = 1;
            float fadeOutVolume = 0.1f;
            public ValDesc() : base() { }
            /// <summary>
            /// Eight columns, matching the eight reads in Init.
            /// </summary>
            public override int Count { get { return 8; } }
            public override bool Init(StkId[] ps)
            {
                int n = 0;
                source = LuaDataReadHelper.ReadUtf8String(ps[n++].V);
                // t holds each integer column before conversion; a value of 1500 becomes 1.5 for
                // delay1, delay2 and fade.
                int t = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out t))
                {
                    return false;
                }
                delay1 = t * 0.001f;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out t))
                {
                    return false;
                }
                delay2 = t * 0.001f;
                if (!LuaDataReadHelper.ReadNumber<float>(ps[n++].V, out pitch))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out t))
                {
                    return false;
                }
                fade = t * 0.001f;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[n++].V, out t))
                {
                    return false;
                }
                // Only exactly 1 turns looping on; 0, 2 or -1 all give false.
                loop = t == 1 ? true : false;
                // Volume and fade-out volume are read as floats directly, without the 0.001
                // scaling applied to the time columns.
                if (!LuaDataReadHelper.ReadNumber<float>(ps[n++].V, out volume))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<float>(ps[n++].V, out fadeOutVolume))
                {
                    return false;
                }
                return true;

            }
            public string Source { get { return source; } }
            public float Delay1 { get { return delay1; } }
            public float Delay2 { get { return delay2; } }
            public float Pitch { get { return pitch; } }
            public float FadeTime { get { return fade; } }

            public bool Loop { get { return loop; } }
            public float Volume { get { return volume; } }
            public float FadeOutVolume { get { return fadeOutVolume; } }

        }
    }
}
