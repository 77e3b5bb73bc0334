// Stands in for UniLua's ILuaState: the members of the Lua state that the game calls.
namespace UniLua
{
    /// <summary>
    /// Holds only the calls the game makes; UniLua's ILuaState has many more.
    /// </summary>
    public interface ILuaState
    {
        void L_OpenLibs();
        ThreadStatus L_DoFile(string filename);
        void GetGlobal(string name);
        int GetTop();
        bool IsTable(int index);
        bool IsFunction(int index);
        bool IsNoneOrNil(int index);
        object ToObject(int index);
        string ToString(int index);
        void Pop(int n);
        void Insert(int index);
        void Remove(int index);
        void GetField(int index, string key);
        void RawGetI(int index, int n);
        int L_Ref(int t);
        void PushString(string s);
        void PushCSharpFunction(CSharpFunctionDelegate f);
        ThreadStatus PCall(int numArgs, int numResults, int errFunc);
        void L_Traceback(ILuaState otherLua, string msg, int level);
        bool L_CallMeta(int obj, string name);
    }
}
