namespace UniLua
{
    /// <summary>
    /// delegate for protected function
    /// </summary>
    internal delegate void PFuncDelegate<T>(ref T ud);
}
