/*
 * The base for the key and value objects of every Lua data table. Equality and hashing rest only
 * on mHashCode, which each key subclass sets when it reads or builds a key.
 */
using UnityEngine;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public abstract class LuaTableKeyValue : ILuaTableElement
    {
        ILuaTableReader mHolder;
        protected int mHashCode;

        public LuaTableKeyValue()
        {
        }

        public abstract int Count { get; }

        public ILuaTableReader Holder { get { return mHolder; } set { mHolder = value; } }

        public virtual bool Init(StkId[] ps)
        {
            return true;
        }

        public virtual bool Init(StkId[] ps, ILuaTableElement oth)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            LuaTableKeyValue o = obj as LuaTableKeyValue;
            if (o == null) { return false; }
            // Any two elements with the same mHashCode are equal, whatever their subclass or other
            // fields.
            return o.mHashCode == this.mHashCode;
        }

        public override int GetHashCode()
        {
            return mHashCode;
        }
    }
}
