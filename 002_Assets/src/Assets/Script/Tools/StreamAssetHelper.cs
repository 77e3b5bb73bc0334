/*
 * 读StreamingAssets下的资源文件: LoadAsset(文件名)读 WWWAssetPath 下的文件, LoadAsset(根, 文件名)读该根目录
 * (根的名字去掉_ROOT, 如 TEXTURE_ROOT 即 TEXTURE/)下的文件. 路径未设置时为 Application.streamingAssetsPath.
 */
using UnityEngine;

namespace Assets.Script.Tools
{
    public static class StreamAssetHelper
    {
        public static string AssetPath;
        public static string WWWAssetPath;

        private static string Root
        {
            // A null or empty WWWAssetPath falls back to streamingAssetsPath plus "/". A set
            // WWWAssetPath is prefixed as it is, so it must end with its own separator.
            get { return string.IsNullOrEmpty(WWWAssetPath) ? Application.streamingAssetsPath + "/" : WWWAssetPath; }
        }

        public static string RootDir(StreamAssetRoot root)
        {
            // Every "_ROOT" is removed; for example, TEXTURE_ROOT gives "TEXTURE/".
            return root.ToString().Replace("_ROOT", string.Empty) + "/";
        }

        public static WWW LoadAsset(string fileName)
        {
            return new WWW(Root + fileName);
        }

        public static WWW LoadAsset(StreamAssetRoot root, string fileName)
        {
            return LoadAsset(RootDir(root) + fileName);
        }

        /// <summary>version不小于0时按版本从缓存读</summary>
        public static WWW LoadAsset(StreamAssetRoot root, string fileName, int version)
        {
            // A negative version loads directly, with no caching.
            if (version < 0)
            {
                return LoadAsset(root, fileName);
            }
            // Unity's cache is keyed by the full URL together with version.
            return WWW.LoadFromCacheOrDownload(Root + RootDir(root) + fileName, version);
        }
    }
}
