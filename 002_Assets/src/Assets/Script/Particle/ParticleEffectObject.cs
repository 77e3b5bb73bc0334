/*
 * Controls an effect made of particle systems and legacy animations. While 结束后自动销毁 is on, each
 * frame checks every child Animation and destroys the whole object once none is playing. PlayLoop
 * and PlayOnce restart all children, inactive ones included, as looping or single-shot.
 */
using UnityEngine;
namespace Assets.Script.Particle
{
    public class ParticleEffectObject : MonoBehaviour
    {
        public bool 结束后自动销毁 = true;

        private void Update()
        {
            if (结束后自动销毁)
            {
                // Only Animations are checked. With none under the object, 停止 stays true and the
                // object is destroyed on its first Update.
                bool 停止 = true;
                foreach (var animat in GetComponentsInChildren<Animation>(true))
                {
                    if (animat.isPlaying)
                    {
                        停止 = false;
                        break;
                    }
                }
                if (停止)
                {
                    DestroyObject(gameObject);
                }
            }
        }

        [ContextMenu("Play Loop")]
        public void PlayLoop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.loop = true;
                ps.Play();
            }

            foreach (Animation an in GetComponentsInChildren<Animation>(true))
            {
                an.wrapMode = WrapMode.Loop;
                an.Play();
            }
        }

        [ContextMenu("Play Once")]
        public void PlayOnce()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.loop = false;
                ps.Play();
            }

            foreach (Animation an in GetComponentsInChildren<Animation>(true))
            {
                an.wrapMode = WrapMode.Once;
                an.Play();
            }
        }
    }
}
