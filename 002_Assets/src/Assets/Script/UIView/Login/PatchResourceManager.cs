/*
 * Points both StreamAssetHelper paths, the plain one and the WWW one, at the client root path, so
 * later asset loads read from there.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.UIView.Login
{
    /// <summary>
    /// 补丁包下载后, 资源从补丁目录读取
    /// </summary>
    public static class PatchResourceManager
    {
        public static void ModifyPath()
        {
            StreamAssetHelper.AssetPath = SharedGlobalParams.ClientRootPath;
            StreamAssetHelper.WWWAssetPath = SharedGlobalParams.ClientRootPath;
        }
    }
}
