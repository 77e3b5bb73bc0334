/*
 * Describes enemies loaded from a 14-column Lua data table keyed by enemy id. Each row holds a
 * name, a level, a flag, model and animation group ids, a type code, seven float measurements and
 * a list of normal attack ids. ValDesc.Init reads the columns strictly in order with a running
 * index, so the column order in the Lua data must match the order of the reads. The indexer looks
 * rows up with a reusable probe key and returns null when an id is missing. The internal fields
 * can be read and set directly by other code in the same assembly.
 */
using UnityEngine;
using Assets.Script.Text;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EnemyLuaTable : LuaTableReader<EnemyLuaTable, EnemyLuaTable.KeyDesc, EnemyLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Enemy;

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = 0; 
            public override int Count { get { return 1; } }
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) { return false; }
                GenHashCode();
                return true;
            }

            private void GenHashCode() { mHashCode = id; }

            /// <summary>
            /// Shared by all GenKey calls; each call overwrites it, so use the returned key before
            /// the next lookup.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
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
            internal int lvl = 0;
            bool isMan = false;
            internal int modelID = 0;
            internal int animGroupID = 0;
            internal sbyte type = -1;

            internal float moveSpeed;
            float attackBoxWidth;
            float attackBoxHeight;
            float moveBoxWidth;
            float moveBoxHeight;
            internal float jumpHeight;
            internal float gravity;
            int[] normalAttackIDs; 

            public override int Count { get { return 14; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;
                int tmp = 0;
                name = LuaDataReadHelper.ReadUtf8String(ps[pIdx++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out lvl)) { return false; }
                // The third column is an int flag: exactly 1 sets isMan, and any other value, such
                // as 0 or 2, clears it.
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out tmp)) { return false; } isMan = (tmp == 1);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out modelID)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out animGroupID)) { return false; }
                // type is a signed byte code: 0 makes IsNormal true, 1 IsCream and 2 IsBoss. Any
                // other value makes all three properties false.
                if (!LuaDataReadHelper.ReadNumber<sbyte>(ps[pIdx++].V, out type)) { return false; }

                // All seven float columns go through ReadPixel2U3DNumber and are stored as that
                // method returns them; a failure on any one of them rejects the row.
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out moveSpeed)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out attackBoxWidth)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out attackBoxHeight)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out moveBoxWidth)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out moveBoxHeight)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out jumpHeight)) { return false; }
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[pIdx++].V, out gravity)) { return false; }

                // The attack list comes from the return value of ReadNumberArray. Init does not
                // test this result, so this column cannot make the row fail.
                normalAttackIDs = LuaDataReadHelper.ReadNumberArray<int>(ps[pIdx++].V, out normalAttackIDs);

                return true;
            }

            public string Name { get { return name; } }
            public bool IsMan { get { return isMan; } }
            public int ModelID { get { return modelID; } }
            public int AnimGroupID { get { return animGroupID; } }

            public float MoveSpeed { get { return moveSpeed; } }
            /// <summary>
            /// Width and height are kept as separate floats, and a new Vector2 is built on each
            /// access. For example, width 1.5 and height 2 give (1.5, 2).
            /// </summary>
            public Vector2 AttackBoxSize { get { return new Vector2(attackBoxWidth, attackBoxHeight); } }
            public Vector2 MoveBoxSize { get { return new Vector2(moveBoxWidth, moveBoxHeight); } }
            public float Gravity { get { return gravity; } }
            public float JumpHeight { get { return jumpHeight; } }
            public bool IsBoss { get { return type == 2; } }
            public bool IsCream { get { return type == 1; } }
            public bool IsNormal { get { return type == 0; } }
            public int[] NormalAttackIDs { get { return normalAttackIDs; } }
        }

        public static EnemyLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Enemy] as EnemyLuaTable; } }

        public ValDesc this[int enemyID]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(enemyID);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc v = mTableDatas[k];
                return v;
            }
        }
    }
}
