using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 被摄像机跟随的对象
    /// </summary>
    public interface IH2DCCamera
    {
        /// <summary>
        /// 在地面上保持同一移动状态的时长，跳起时为0，摄像机此时不跟随垂直移动
        /// </summary>
        float LockCameraTimer { get; }
        /// <summary>
        /// 跟随对象的包围盒
        /// </summary>
        Bounds Bounds { get; }
        /// <summary>
        /// 面向右
        /// </summary>
        bool FaceRight { get; }
    }
}
