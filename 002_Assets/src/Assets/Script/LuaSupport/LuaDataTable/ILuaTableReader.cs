/*
 * A reader of one Lua data table (ReadTable fills it from the table's rows), and one key or value
 * of a row (Init reads its Count columns).
 */
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public interface ILuaTableReader
    {
        bool ReadTable(LuaTable table);
        void OnDestroy();
    }

    public interface ILuaTableElement
    {
        int Count { get; }
        ILuaTableReader Holder { get; set; }
        bool Init(StkId[] ps);
        bool Init(StkId[] ps, ILuaTableElement oth);
    }
}
