// Stands in for UniLua's LuaTable, StkId and TValue: a Lua table and its values, over MoonSharp's Table and DynValue.
using MoonSharp.Interpreter;

namespace UniLua
{
    public class LuaTable
    {
        internal readonly Table T;

        internal LuaTable(Table t) { T = t; }

        /// <summary>数组部分的长度(#t)</summary>
        public int Length { get { return T.Length; } }

        public StkId GetInt(int key) { return new StkId(T.Get(key)); }

        public StkId GetStr(string key) { return new StkId(T.Get(key)); }
    }

    public class StkId
    {
        public TValue V;

        internal StkId(DynValue v) { V = new TValue(v); }
    }

    public class TValue
    {
        internal readonly DynValue D;

        internal TValue(DynValue d) { D = d ?? DynValue.Nil; }

        public bool TtIsNil() { return D.IsNil(); }
        public bool TtIsNumber() { return D.Type == DataType.Number; }
        public bool TtIsString() { return D.Type == DataType.String; }
        public bool TtIsTable() { return D.Type == DataType.Table; }
        public bool TtIsBoolean() { return D.Type == DataType.Boolean; }

        public double NValue { get { return D.Number; } }
        public bool BValue() { return D.Boolean; }
        public string SValue() { return D.String; }
        public LuaTable HValue() { return D.Type == DataType.Table ? new LuaTable(D.Table) : null; }

        public override string ToString() { return D.ToPrintString(); }
    }
}
