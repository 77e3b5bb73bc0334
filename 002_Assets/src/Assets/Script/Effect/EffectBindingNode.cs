/*
 * Holds editor-chosen settings for an effect bound to a model: fixed resource folder paths, the
 * selected trail, particle, animation and bind type, plus the model, animation group and node
 * type. The selections are private serialized fields hidden from the inspector and reached through
 * plain properties. Apart from caching the transform, it has no behavior of its own.
 */
using UnityEngine;
using Assets.Script.Shared;

namespace Assets.Script.Effect
{
    public class EffectBindingNode : MonoBehaviour
    {
        public const string ParticleResourcePath = "Development/Effect/Particle";
        public const string TrailResourcePath = "Development/Effect/Trail";
        public const string EffectResourcePath = "PrefabObject/Effect";

        /// <summary>
        /// Hidden in the inspector but still saved with the object, so these change only through
        /// the properties below.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private bool mUsedInnerTrail = false;

        [HideInInspector]
        [SerializeField]
        private string mSelectedTrailName = string.Empty;

        [HideInInspector]
        [SerializeField]
        private string mSelectedParticleName = string.Empty;

        [HideInInspector]
        [SerializeField]
        private string mSelectedAnimName = string.Empty;

        /// <summary>
        /// Starts at 绑定类型.max until a type is set.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private 绑定类型 mSelectedBindType = 绑定类型.max;

        private Transform mCacheTrans;

        public int 模型ID = 0;
        public int 动作组ID = 0;
        /// <summary>
        /// Starts at 虚拟节点效果类型.max until set.
        /// </summary>
        public 虚拟节点效果类型 节点类型 = 虚拟节点效果类型.max;

        /// <summary>
        /// Reads transform on first access and returns the cached value after that.
        /// </summary>
        public Transform CacheTrans
        {
            get
            {
                if (null == mCacheTrans)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
        }

        public bool UsedInnerTrail
        {
            get
            {
                return mUsedInnerTrail;
            }
            set
            {
                mUsedInnerTrail = value;
            }
        }

        public string SelectedTrailName
        {
            get
            {
                return mSelectedTrailName;
            }
            set
            {
                mSelectedTrailName = value;
            }
        }

        public string SelectedParticleName
        {
            get
            {
                return mSelectedParticleName;
            }
            set
            {
                mSelectedParticleName = value;
            }
        }

        public string SelectedAnimName
        {
            get
            {
                return mSelectedAnimName;
            }
            set
            {
                mSelectedAnimName = value;
            }
        }

        public 绑定类型 SelectedBindType
        {
            get
            {
                return mSelectedBindType;
            }
            set
            {
                mSelectedBindType = value;
            }
        }
    }
}
