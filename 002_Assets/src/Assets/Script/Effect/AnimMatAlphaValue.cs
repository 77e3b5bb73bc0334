/*
 * Each frame replaces only the alpha of color property 字段 on 渲染's material instance with 值,
 * keeping its RGB. 字段 starts empty, so nothing is written until it is set.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimMatAlphaValue : MonoBehaviour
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
                    // 需要设置Color，因为不可以直接设置alpha，设置出来是0
                    Color color = mMat.GetColor(字段);
                    // A color of (1, 0.5, 0, 1) with 值 0.3 becomes (1, 0.5, 0, 0.3).
                    color.a = 值;
                    mMat.SetColor(字段, color);
                }
            }
        }
    }
}
