/*
 * MonoBehaviour singleton: the component publishes itself through Inst when it wakes and clears it
 * when destroyed. Subclasses that add Awake or OnDestroy override these and call the base.
 */
using UnityEngine;

namespace Assets.Script.Tools
{
    public class SingletonMBT<T> : MonoBehaviour, ISingletonT where T : MonoBehaviour
    {
        private static T mInst = null;

        /// <summary>
        /// 场景中的唯一实例, 未创建或已销毁时为null
        /// </summary>
        public static T Inst
        {
            get { return mInst; }
        }

        protected virtual void Awake()
        {
            mInst = this as T;
        }

        protected new virtual void Start() { }

        protected new virtual void Update() { }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(mInst, this))
            {
                mInst = null;
            }
        }

        public void DestoryT()
        {
            Destroy(gameObject);
        }
    }
}
