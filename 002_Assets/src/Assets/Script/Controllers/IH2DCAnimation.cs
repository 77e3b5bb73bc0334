/*
 * Contract for a model that an animation controller drives by AnimType: it exposes its Animation
 * component, clip info per type, the current type and segment, and its ground, drop and move
 * state. It takes ChangeAnim either with a stop flag or with a segment number, and is told by name
 * when the playing clip changes.
 */
using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 由动画控制器按AnimType播放动作的对象
    /// </summary>
    public interface IH2DCAnimation<T>
    {
        bool Init();
        bool Update();
        /// <summary>
        /// 模型中的Animation组件
        /// </summary>
        Animation AnimationInst { get; }
        bool Grounded { get; }
        bool Droping { get; }
        bool Moving { get; }
        /// <summary>
        /// 取动作类型的动画片段信息
        /// </summary>
        AnimationClipInfo this[AnimType t] { get; }
        AnimType NowAnimType { get; }
        int AnimSegment { get; }
        bool IsNowSkill_PIG_1000KG { get; }
        bool ChangeAnim(AnimType animType, bool stop);
        bool ChangeAnim(AnimType animType, int segNum);
        /// <summary>
        /// 播放的动画改变了
        /// </summary>
        void OnAnimChangeed(string name);
    }
}
