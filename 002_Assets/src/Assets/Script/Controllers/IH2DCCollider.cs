using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 与场景地面做碰撞的对象
    /// </summary>
    public interface IH2DCCollider<T>
    {
        bool Init();
        bool Update();
        /// <summary>
        /// 地面碰撞线段的宽度
        /// </summary>
        float GroundColliderWidth { get; }
        /// <summary>
        /// 场景的地面阻挡层
        /// </summary>
        Rect[] GroundList { get; }
    }
}
