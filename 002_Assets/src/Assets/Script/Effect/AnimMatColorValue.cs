/*
 * Each frame writes 值 into color property 字段 on the material instance taken from 渲染 in Start. 字段
 * starts empty, so nothing is written until it is set, and it stays idle if the material lacks
 * that property.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimMatColorValue : MonoBehaviour
    {
        public Renderer 渲染;
        public Color 值 = Color.white;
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
                    mMat.SetColor(字段, 值);
                }
            }
        }
    }
}
