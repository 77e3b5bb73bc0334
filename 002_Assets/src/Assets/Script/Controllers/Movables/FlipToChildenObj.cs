/*
 * At startup, if this object's world-space Z scale is negative, the mirroring is moved either onto
 * 指定镜像转移对象 or back onto this object's own Z scale. When 旋转替代镜像 is set, the local rotation is also
 * multiplied by SharedGlobalParams.QuayRoatY180.
 */
using UnityEngine;
using Assets.Script.Shared;

namespace Assets.Script.Controllers.Movables
{
    public class FlipToChildenObj : MonoBehaviour
    {
        public GameObject 指定镜像转移对象;
        public bool 旋转替代镜像;

        private void Start()
        {
            Transform cachedTrans = transform;
            Vector3 localScale = cachedTrans.localScale;

            // lossyScale includes every parent's scale, so this sign is the world-space result.
            // With a positive or zero Z nothing is changed.
            if (cachedTrans.lossyScale.z < 0)
            {
                // With a target, the target's Z is negated and this object's own Z is forced
                // positive. For example, local z -1 becomes 1 while the target's 1 becomes -1.
                if (null != 指定镜像转移对象)
                {
                    Transform t根VertexBack = 指定镜像转移对象.transform;
                    Vector3 nowTScale根VertexBack = t根VertexBack.localScale;
                    nowTScale根VertexBack.z = -t根VertexBack.localScale.z;
                    t根VertexBack.localScale = nowTScale根VertexBack;

                    localScale.z = Mathf.Abs(localScale.z);
                    cachedTrans.localScale = localScale;

                    if (旋转替代镜像)
                    {
                        Quaternion q = cachedTrans.localRotation;
                        cachedTrans.localRotation = q * SharedGlobalParams.QuayRoatY180;
                    }
                }
                else
                {
                    // Without a target, this object's own local Z is negated instead.
                    localScale.z = -localScale.z;
                    cachedTrans.localScale = localScale;

                    if (旋转替代镜像)
                    {
                        Quaternion q = cachedTrans.localRotation;
                        cachedTrans.localRotation = q * SharedGlobalParams.QuayRoatY180;
                    }
                }
            }
        }
    }
}
