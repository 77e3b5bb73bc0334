/*
 * Wipes Unity's downloaded bundle cache, then unloads every loaded asset that nothing still
 * references.
 */
using UnityEngine;

namespace Assets.Script.UIView.Login
{
    /// <summary>
    /// 补丁包下载后, 清掉已缓存的资源数据
    /// </summary>
    public static class AssetDataManager
    {
        public static void ClearData()
        {
            Caching.CleanCache();
            Resources.UnloadUnusedAssets();
        }
    }
}
