namespace Assets.Script.Controllers
{
    /// <summary>
    /// 受重力控制的对象
    /// </summary>
    public interface IH2DCGravity<T>
    {
        bool Init();
        bool Update();
        /// <summary>
        /// 在地面上
        /// </summary>
        bool Grounded { get; }
        /// <summary>
        /// 当前重力加速度
        /// </summary>
        float Gravity { get; }
        /// <summary>
        /// 最后一帧剩余的时间
        /// </summary>
        float LastFrameOverplusTime { get; }
    }
}
