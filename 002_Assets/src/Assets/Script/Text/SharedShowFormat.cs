/*
 * Holds the task title format string, with {0} inside the brackets and {1} after them.
 */
namespace Assets.Script.Text
{
    public struct SharedShowFormat
    {
        /// <summary>
        ///任务标题
        /// </summary>
        public static string 任务标题 = "【{0}】{1}";        
    }
}
