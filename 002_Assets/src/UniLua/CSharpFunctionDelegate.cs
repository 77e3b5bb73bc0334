namespace UniLua
{
    /// <summary>
    /// A Delegate to wrap all CSharp function
    /// </summary>
    public delegate int CSharpFunctionDelegate(ILuaState state);
}
