/*
 * 字符串工具: 字节数写成更新包大小的样子(B/KB/MB, 两位小数), 与版本文件里的包大小同一写法.
 */
namespace Assets.Script.Tools
{
    public static class UStringUtil
    {
        public static string GetSizeString(long bytes)
        {
            // For example, 1023 gives "1023B".
            if (bytes < 1024)
            {
                return bytes + "B";
            }
            if (bytes < 1024 * 1024)
            {
                // For example, 1536 gives "1.50KB". The invariant culture keeps "." as the decimal
                // separator.
                return (bytes / 1024.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "KB";
            }
            return (bytes / (1024.0 * 1024.0)).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "MB";
        }
    }
}
