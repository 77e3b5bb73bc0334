/*
 * Each frame writes 值 into float property 字段 on 渲染's material instance. 字段 starts empty, so
 * nothing is written until it is set to a property the material has.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimMatFloatValue : MonoBehaviour
    {
        public Renderer 渲染;
        public float 值 = 0f;
        public string 字段 = string.Empty;

        private Material mMat;

        void Start()
        {
            if (null != 渲染)
            {
                mMat = 渲染.material;
            }
        }

        void Update()
        {
            if (null != mMat && !string.IsNullOrEmpty(字段))
            {
                if (mMat.HasProperty(字段))
                {
                    mMat.SetFloat(字段, 值);
                }
            }
        }
    }
}
