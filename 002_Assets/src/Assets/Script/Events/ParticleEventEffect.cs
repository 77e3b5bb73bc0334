/*
 * Runs an effect driven by ParticleSystems, with optional billboard renderers. Start collects
 * particle systems from children when none are assigned and scales their emission, delays,
 * lifetimes and speeds by 播放速度. It then uses the base end-condition order, with the particles
 * taking the place of the Animation. Playing and Overed count the effect as live while any system
 * is playing or still holds a particle with lifetime left. The follow coroutine can turn the
 * effect once for 被反伤特效, and Update exempts the two 暗器 types from ending when their mount is lost.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Events
{
    /// <summary>
    /// 粒子特效
    /// </summary>
    public class ParticleEventEffect : EffectEvent
    {
        /// <summary>
        /// 粒子对象
        /// </summary>
        public ParticleSystem[] 粒子对象;

        /// <summary>
        /// 公告板
        /// </summary>
        public Renderer[] 公告板;

        /// <summary>
        /// 播放速度
        /// </summary>
        public float 播放速度 = 1f;

        protected override void Start()
        {
            // An empty assigned array is replaced by every ParticleSystem under this object.
            if (粒子对象.Length <= 0)
            {
                粒子对象 = GetComponentsInChildren<ParticleSystem>();
            }
            if (null != 粒子对象)
            {
                for (int i = 0; i < 粒子对象.Length; i++)
                {
                    // Rates and speeds are multiplied by 播放速度, while delays and lifetimes are
                    // divided by it. For example, 播放速度 2 with lifetime 1 and speed 5 gives
                    // lifetime 0.5, speed 10 and double the emission.
                    粒子对象[i].emissionRate *= 播放速度;
                    粒子对象[i].startDelay *= 1/播放速度;
                    粒子对象[i].startLifetime *= 1/播放速度;
                    粒子对象[i].startSpeed *= 播放速度;
                    粒子对象[i].time *= 播放速度;
                }
            }

            //检测播放次数
            if (播放次数 > 1)
            {
                StartCoroutine(DoCheckTimesOvered());
            }
            else if (播放时长 > 0.033f)
            {
                StartCoroutine(DoCheckTimeouted(false));
            }
            else if (粒子对象.Length > 0)
            {
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        public override void ReStart()
        {
            //检测播放次数
            if (播放次数 > 1)
            {
                StartCoroutine(DoCheckTimesOvered());
            }
            else if (播放时长 > 0.033f)
            {
                StartCoroutine(DoCheckTimeouted(false));
            }
            else if (粒子对象.Length > 0)
            {
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        /// <summary>
        /// For 被反伤特效, ps[0] must hold the CharacterActor whose position decides the turn. The turn
        /// is applied once, before the follow loop.
        /// </summary>
        protected override IEnumerator DoCheckFollowDir(GameObject ownerObj, float offsetX, bool follow,params object[] ps)
        {
            Transform ownerTrans = ownerObj.transform;

            //为了让方向正确，强制转向
            if (类型 == 事件特效类型.被反伤特效)
            {
                CharacterActor beRejObj = ps[0] as CharacterActor;
                // The effect is flipped when the owner is at or to the right of that actor. For
                // example, owner x 3 and actor x 1 flip it. Flipping mirrors the texture tiling of
                // every 公告板 material, rotates 180 degrees about Y, and negates the z scale and the
                // local x.
                bool isRejLeft = (ownerTrans.localPosition.x >= beRejObj.CtrlTrans.localPosition.x);
                Quaternion rota = CachedTrans.localRotation;
                Vector3 scale = CachedTrans.localScale;
                Vector3 oriPos = CachedTrans.localPosition;
                if (isRejLeft)
                {
                    for (int i = 0; i < 公告板.Length; i++)
                    {
                        for (int j = 0; j < 公告板[i].materials.Length;j++ )
                        {
                            Vector2 tiling = 公告板[i].materials[j].mainTextureScale;
                            tiling.x = -tiling.x;
                            公告板[i].materials[j].mainTextureScale = tiling;
                        }
                    }
                    rota = SharedGlobalParams.QuayRoatY180;
                    scale.z = -scale.z;
                    oriPos.x = -oriPos.x;
                }
                CachedTrans.localRotation = rota;
                CachedTrans.localScale = scale;
                CachedTrans.localPosition = oriPos;
            }

            if (follow)
            {
                // Captured after any turn above, so the flipped position becomes the base offset.
                // Unlike the base loop, scale is never changed per frame; only the position, with
                // x negated, and the rotation follow the owner's facing.
                Vector3 oriPos = CachedTrans.localPosition;
                Vector3 pos = oriPos;
                while (null != ownerTrans)
                {
                    Vector3 ownerPos = ownerTrans.position;
                    Quaternion roat = CachedTrans.localRotation;
                    if (ownerTrans.localScale.z >= 0f)
                    {
                        pos = oriPos;
                        roat = SharedGlobalParams.IdentityQuat;
                    }
                    else
                    {
                        pos.x = -oriPos.x;
                        roat = SharedGlobalParams.QuayRoatY180;
                    }
                    CachedTrans.position = ownerPos + pos;
                    CachedTrans.localRotation = roat;
                    
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public override bool Playing
        {
            get
            {
                if (null == 粒子对象)
                {
                    return false;
                }
                // Any system that is playing, or any retained particle with positive remaining
                // lifetime, counts as playing. The scan allocates a particle array for each system
                // that holds particles, on every read.
                for (int i = 0; i < 粒子对象.Length; i++)
                {
                    if (粒子对象[i].isPlaying)
                    {
                        return true;
                    }
                    if (粒子对象[i].particleCount>0)
                    {
                        ParticleSystem.Particle[] plist = new ParticleSystem.Particle[粒子对象[i].particleCount];
                        粒子对象[i].GetParticles(plist);
                        for (int j=0;j<plist.Length;j++)
                        {
                            if (plist[j].lifetime>0f)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 是否已经结束
        /// </summary>
        public override bool Overed
        {
            get
            {
                // The exact inverse of Playing, using the same scan. DoCheckAnimOvered reads both
                // properties, so the scan runs twice per frame.
                if (null == 粒子对象)
                {
                    return true;
                }
                for (int i = 0; i < 粒子对象.Length; i++)
                {
                    if (粒子对象[i].isPlaying)
                    {
                        return false;
                    }
                    if (粒子对象[i].particleCount > 0)
                    {
                        ParticleSystem.Particle[] plist = new ParticleSystem.Particle[粒子对象[i].particleCount];
                        粒子对象[i].GetParticles(plist);
                        for (int j = 0; j < plist.Length; j++)
                        {
                            if (plist[j].lifetime > 0f)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        protected override void Update()
        {
            // The base check runs only when the mount is missing, and the two 暗器 types return
            // before it so they outlive their mount.
            if (null == 挂载对象 || null == 挂载对象.Controller )
            {
                switch (类型)
                {
                    case 事件特效类型.暗器开始特效:
                    case 事件特效类型.暗器结束特效:
                        return;
                }
                base.Update();
            }
        }
    }
}
