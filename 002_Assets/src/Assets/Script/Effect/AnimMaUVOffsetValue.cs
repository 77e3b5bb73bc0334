/*
 * Each frame writes 值 as the texture offset of property 字段 on the material instance taken from 渲染
 * in Start, so animating 值 scrolls that texture.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimMaUVOffsetValue : MonoBehaviour
    {
        public Renderer 渲染;
        public Vector2 值 = Vector2.zero;
        public string 字段 = "_MainTex";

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
                    mMat.SetTextureOffset(字段, 值);
                }
            }
        }
    }
}
