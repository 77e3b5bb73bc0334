namespace UniLua
{
    /// <summary>
    /// A Delegate for CSharpFunction to setup Hook function
    /// </summary>
    public delegate void LuaHookDelegate(ILuaState lua, LuaDebug ar);
}
