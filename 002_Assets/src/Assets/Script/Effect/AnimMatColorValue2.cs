/*
 * Each frame writes two independent colors, 颜色1 into property 字段1 and 颜色2 into property 字段2, on
 * the material instance taken from 渲染 in Start.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimMatColorValue2 : MonoBehaviour
    {
        public Renderer 渲染;
        public Color 颜色1 = default(Color);
        public string 字段1 = string.Empty;
        public Color 颜色2 = default(Color);
        public string 字段2 = string.Empty;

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
            if (null != mMat)
            {
                // Each pair is checked on its own, so an empty or missing 字段1 skips only the first
                // color, and the second is still written.
                if (!string.IsNullOrEmpty(字段1))
                {
                    if (mMat.HasProperty(字段1))
                    {
                        mMat.SetColor(字段1, 颜色1);
                    }
                }

                if (!string.IsNullOrEmpty(字段2))
                {
                    if (mMat.HasProperty(字段2))
                    {
                        mMat.SetColor(字段2, 颜色2);
                    }
                }
            }
        }
    }
}
