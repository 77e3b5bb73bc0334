/*
 * Static helpers: UTF-8 decoding of byte arrays, a blocking download of a web page as a UTF-8
 * string, and thin wrappers over string.Compare.
 */
using System.Text;
using UnityEngine;
using System.Net;

public class PlatformTools
{
    /// <summary>
	/// 使用UTF8码将数组转为字符串
	/// </summary>
	/// <param name="bs"></param>
	/// <returns></returns>
	public static string BS2String_UTF8(byte[] bs)
	{
		// Decodes the whole array; a null array throws at bs.Length.
		return System.Text.Encoding.UTF8.GetString(bs, 0, bs.Length);
	}

	/// <summary>
	/// 使用UTF8码将数组转为字符串
	/// </summary>
	/// <param name="bs"></param>
	/// <param name="idx"></param>
	/// <param name="cnt"></param>
	/// <returns></returns>
	public static string BS2String_UTF8(byte[] bs, int idx, int cnt)
	{
		return System.Text.Encoding.UTF8.GetString(bs, idx, cnt);
	}

    /// <summary>
    /// Blocks until done. A WebException is logged and gives an empty string; other exceptions
    /// propagate to the caller.
    /// </summary>
    public static string DownloadWebString(string url)
    {
        string result = string.Empty;
        WebClient webClient = new WebClient();
        webClient.Encoding = System.Text.Encoding.UTF8;

        try
        {
            result = webClient.DownloadString(url);
        }
        catch (WebException e)
        {
            result = string.Empty;
            Debug.LogError(e.Message);
        }

        webClient.Dispose();
        webClient = null;

        return result;
    }

    public static int CompareStr(string tarTex, string srcTex, bool ignoreCase = false)
    {
        int result = 0;
        // Returns negative, zero or positive in the usual string.Compare order, case-insensitive
        // when ignoreCase is true.
        result = string.Compare(tarTex, srcTex, ignoreCase);
        return result;
    }

    public static int CompareStr(string strA , int indexA, string strB , int indexB, int length )
    {
        // Compares at most length characters, starting at indexA in strA and at indexB in strB.
        int result = string.Compare( strA,  indexA,  strB , indexB, length);
        return result;
    }
}
