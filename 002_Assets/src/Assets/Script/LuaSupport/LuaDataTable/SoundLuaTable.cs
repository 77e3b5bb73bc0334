/*
 * Holds sound settings per integer ID: KeyDesc parses and hashes the ID, ValDesc reads seven
 * columns in fixed order into source, loop, pitch, delays, volume and waitEnd, and the ID indexer
 * finds a row through one reused key.
 */
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SoundLuaTable : LuaTableReader<SoundLuaTable, SoundLuaTable.KeyDesc, SoundLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Sound;

        public class KeyDesc : LuaTableKeyValue
        {
            private int id;

            public int ID { get { return id; } }

            /// <summary>
            /// Shared key overwritten by each GenKey call, so a lookup allocates nothing and the
            /// key is valid only until the next call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override int Count { get { return 1; } }

            #region LuaTableReader 成员

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }

            private void GenHashCode()
            {
                mHashCode = id;
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            #endregion
        }

        public class ValDesc : LuaTableKeyValue
        {
            private string source = string.Empty;
            private bool loop;
            /// <summary>
            /// pitch and volume start at 1.0 but a successful Init overwrites both from the row.
            /// </summary>
            private float pitch = 1.0f;
            private float delay;
            private float loopDelay;
            private float volume = 1.0f;
            private bool waitEnd;

            public override int Count
            {
                get
                {
                    // Matches the seven reads in Init.
                    return 7;
                }
            }

            public override bool Init(StkId[] ps)
            {
                // Columns are read in order; a failed numeric read returns false and skips the
                // rest.
                int idx = 0;

                source = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);

                int t = 0;
                // t is a scratch int reused for the flag and delay columns; only exactly 1 makes
                // loop true.
                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out t))
                    return false;
                loop = (t == 1);

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out pitch))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out t))
                    return false;
                // Scaled by 0.001, e.g. 250 becomes 0.25.
                delay = t * 0.001f;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out t))
                    return false;
                // loopDelay uses the same 0.001 scaling.
                loopDelay = t * 0.001f;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out volume))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out t))
                    return false;
                // As with loop, only exactly 1 sets waitEnd.
                waitEnd = (t == 1);

                return true;
            }

            public string Source { get { return source; } }
            public bool Loop { get { return loop; } }
            public float Pitch { get { return pitch; } }
            public float Delay { get { return delay; } }
            public float LoopDelay { get { return loopDelay; } }
            public float Volume { get { return volume; } }

            public bool WaitPlayEnd
            {
                get { return waitEnd; }
            }
        }

        public SoundLuaTable()
        {
        }

        public static SoundLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Sound] as SoundLuaTable; } }

        /// <summary>
        /// Null when no row has this ID; otherwise the stored value itself.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                ValDesc d = mTableDatas[k];
                return d;
            }
        }
    }
}
