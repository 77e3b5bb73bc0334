namespace UniLua
{
    /// <summary>
    /// delegate for optional function
    /// </summary>
    public delegate T OptFuncDelegate<T>(int n);
}
