using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 由移动控制器做水平和垂直位移的对象
    /// </summary>
    public interface IH2DCMovable<T>
    {
        bool Init();
        bool Update();
        bool Moving { get; }
        bool Jumping { get; }
        bool Droping { get; }
        /// <summary>
        /// 可移动的场景范围（x左 y上 width右 height下）
        /// </summary>
        Rect InSceneRect { get; }
        /// <summary>
        /// 水平移动速度
        /// </summary>
        float SpeedScaleX { get; }
        /// <summary>
        /// 外部输入方向 1 右 -1 左
        /// </summary>
        float InputSpeedX { get; }
        /// <summary>
        /// 需要矫正模型朝向
        /// </summary>
        bool UsedModelFlipX { get; }
        /// <summary>
        /// 被击飞时的水平速度
        /// </summary>
        float BeClobberHSpeed { get; }
        /// <summary>
        /// 技能平滑位移的水平速度
        /// </summary>
        float AttackHSmooth { get; }
        bool InMoveLockEndedPosX { get; }
        bool InMoveLockEndedHeight { get; }
        float MoveLockEndedPosX { get; }
        float MoveLockEndedHeight { get; }
        float LastFrameOverplusTime { get; }
        /// <summary>
        /// 跳到最高点
        /// </summary>
        void OnJumpToTopper();
    }
}
