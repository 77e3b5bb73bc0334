/*
 * 通用日志: 把一行信息交给引擎的日志输出.
 */
using UnityEngine;

namespace Assets.Script.Tools.Logger
{
    public static class CommonLog
    {
        public static void Log(string msg)
        {
            // Written as an ordinary message, not as a warning or error.
            Debug.Log(msg);
        }
    }
}
