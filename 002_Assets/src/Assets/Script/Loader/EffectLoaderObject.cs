using UnityEngine;

using Assets.Script.Events;

using Assets.Script.Logic.Models;
using Assets.Script.Objects;
using Assets.Script.Objects.Movables;
using Assets.Script.Tools;

namespace Assets.Script.Loader
{
    /// <summary>
    /// 动态挂载类特效
    /// </summary>
    public class EffectLoaderObject : MonoBehaviour
    {
        /// <summary>
        /// 特效的产生对象
        /// </summary>
        public MovableBase 源对象;
        /// <summary>
        /// 特效的目标对象，可选
        /// </summary>
        public MovableBase 目标对象;
        /// <summary>
        /// 其它特效参数，可选
        /// </summary>
        public object[] 参数;
        /// <summary>
        /// 挂载的类特效类型
        /// </summary>
        public 事件特效类型 效果类型 = 事件特效类型.max;

        /// <summary>
        /// 挂载后由特效工厂创建对应的类特效，自身随即移除
        /// </summary>
        void Start()
        {
            EffectEventFactory.Create(效果类型, 源对象, 目标对象, null, 参数 ?? new object[0]);
            Destroy(this);
        }
    }
}
