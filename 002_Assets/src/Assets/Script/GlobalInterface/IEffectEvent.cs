using UnityEngine;
using Assets.Script.Events;

namespace Assets.Script.GlobalInterface
{
    /// <summary>
    /// 事件特效
    /// </summary>
    public interface IEffectEvent
    {
        /// <summary>
        /// 特效类型
        /// </summary>
        事件特效类型 Type { get; }
        /// <summary>
        /// 挂载对象
        /// </summary>
        GameObject UnityObject { get; }
        /// <summary>
        /// 是否正在播放
        /// </summary>
        bool Playing { get; }
        /// <summary>
        /// 是否已经结束
        /// </summary>
        bool Overed { get; }
        /// <summary>
        /// 立即结束
        /// </summary>
        void Break();
    }
}
