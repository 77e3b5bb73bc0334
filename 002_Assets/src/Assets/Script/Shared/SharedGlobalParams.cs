/*
 * These are settings that the whole game reads: the login address, version and update-package
 * fields, payment settings, a conversion at 100 pixels per Unity unit, and fixed rotations. The
 * static fields start with defaults that other code may overwrite, while PixelsPerUnit and the
 * readonly rotations never change. A few instance fields, reached through the AutoSingleT Inst,
 * hold the names of scene objects and layout sizes.
 */
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Shared
{
    /// <summary>
    /// 全局参数：登录服务器地址、版本与支付参数、像素与Unity单位的换算、常用旋转
    /// </summary>
    public class SharedGlobalParams : AutoSingleT<SharedGlobalParams>
    {
        /// <summary>
        /// 登录服务器地址和端口，启动时由设置写入，更新信息里的地址会覆盖它
        /// </summary>
        public static string LoginHost = "127.0.0.1";
        public static int LoginPort = 7000;

        /// <summary>
        /// 程序版本号（应用的版本），更新信息里的版本会覆盖它
        /// </summary>
        public static string BundleVersion = Application.version;
        public static int AssetsVersion = 0;
        /// <summary>
        /// 更新包文件名
        /// </summary>
        public static string PackageName = "update.zip";
        /// <summary>
        /// 更新包解压到的客户端根目录
        /// </summary>
        public static string ClientRootPath = Application.persistentDataPath + "/";
        public static float HideScreenMainBtnScale = 1f;
        public static float PayMoneyScale = 1f;
        public static string PayPrefix = "{0}_{1}";

        /// <summary>
        /// 每个Unity单位的像素数
        /// </summary>
        public const float PixelsPerUnit = 100f;

        public static float PixelUnit2U3D(double pixel)
        {
            // The pixel count is divided by PixelsPerUnit in double and narrowed to float only
            // afterwards, so 250 pixels become 2.5 units.
            return (float)(pixel / PixelsPerUnit);
        }

        public static float U3DUnit2Pixel(float u)
        {
            // This is the inverse of PixelUnit2U3D: 2.5 units give 250 pixels.
            return u * PixelsPerUnit;
        }

        /// <summary>
        /// 像素/毫秒的速度换算为Unity单位/秒
        /// </summary>
        public static float PixelSpeed2U3D_MS(double pixelPerMS)
        {
            // The speed is first scaled to pixels per second and then converted to units, so 0.3
            // px/ms is 300 px/s, or 3 units per second.
            return PixelUnit2U3D(pixelPerMS * 1000.0);
        }

        /// <summary>
        /// 场景摄像机的右方向，场景载入时设置
        /// </summary>
        public static Vector3 RightDir = Vector3.right;

        public static readonly Quaternion IdentityQuat = Quaternion.identity;
        public static readonly Quaternion QuayRoatY90 = Quaternion.Euler(0f, 90f, 0f);
        public static readonly Quaternion QuayRoatY180 = Quaternion.Euler(0f, 180f, 0f);
        public static readonly Quaternion QuayRoatZ90 = Quaternion.Euler(0f, 0f, 90f);
        public static readonly Quaternion QuayRoatZ180 = Quaternion.Euler(0f, 0f, 180f);
        public static readonly Quaternion QuayRoatZ270 = Quaternion.Euler(0f, 0f, 270f);
        /// <summary>
        /// LookRotationRight is the same 90-degree turn about Y as QuayRoatY90, and
        /// LookRotationLeft is the opposite turn.
        /// </summary>
        public static readonly Quaternion LookRotationLeft = Quaternion.Euler(0f, -90f, 0f);
        public static readonly Quaternion LookRotationRight = Quaternion.Euler(0f, 90f, 0f);

        public string MainCameraPublicName = "MainCamera";
        public string Map2DBoundsLeftName = "Map2DBoundsLeft";
        public string Map2DBoundsRightName = "Map2DBoundsRight";
        public string Map2DBoundsTopName = "Map2DBoundsTop";
        public string Map2DBoundsBottomName = "Map2DBoundsBottom";
        public float LoadingPanelHeight = 32f;
        /// <summary>
        /// 角色控制器所在的深度
        /// </summary>
        public float ControllerDetph = -1f;
    }
}
