/*
 * Runs a one-shot visual effect that picks how it will end when it starts: after a repeat count,
 * after a fixed duration, when its Animation stops, or at once. Start and ReStart take the first
 * rule that matches, in that order, and launch one watcher coroutine. Each watcher reads the
 * Playing and Overed properties, which subclasses override to track sprites or particles instead
 * of an Animation. The standalone watchers raise OnOvered and, when 结束后自动销毁 is set, pass each
 * attached SoundController to ChangeParent(null) and destroy the GameObject. DoFollow places the
 * effect against a MovableBase and starts a per-frame loop that mirrors it when the owner faces
 * the other way. Update ends the effect once the mounted object or its controller is gone.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.GlobalInterface;
using Assets.Script.Effect;
using Assets.Script.Objects.Characters;
using Assets.Script.Controllers;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Movables;

namespace Assets.Script.Events
{
    /// <summary>
    /// 特效
    /// </summary>
    public class EffectEvent : MonoBehaviour, IEffectEvent
    {
        /// <summary>
        /// 事件特效
        /// </summary>
        public 事件特效类型 类型 = 事件特效类型.max;

        /// <summary>
        /// 播放偏移比
        /// </summary>
        public Vector3 位置偏移比例;

        /// <summary>
        /// 动画
        /// </summary>
        public Animation 动画;
        
        /// <summary>
        /// 播放次数
        /// </summary>
        public int 播放次数 = 1;

        /// <summary>
        /// 播放时长
        /// </summary>
        public float 播放时长;

        /// <summary>
        /// 结束后自动销毁
        /// </summary>
        public bool 结束后自动销毁;

        /// <summary>
        /// 挂载对象
        /// </summary>
        public MovableBase 挂载对象;

        /// <summary>
        /// 挂载音效
        /// </summary>
        public SoundController[] 挂载音效;

        /// <summary>
        /// 结束事件
        /// </summary>
        public delegate void OverEventHandler(IEffectEvent sender);

        /// <summary>
        /// 结束事件
        /// </summary>
        public event OverEventHandler OnOvered;

        /// <summary>
        /// 特效类型
        /// </summary>
        public 事件特效类型 Type
        {
            get { return 类型; }
        }

        /// <summary>
        /// 挂载对象
        /// </summary>
        public GameObject UnityObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Transform
        /// </summary>
        Transform mCachedTrans;

        /// <summary>
        /// Fetches transform on the first read and returns the stored reference after that.
        /// </summary>
        public Transform CachedTrans
        {
            get
            {
                if (null == mCachedTrans)
                {
                    mCachedTrans = transform;
                }
                return mCachedTrans;
            }
        }

        /// <summary>
        /// Only one end condition is chosen. A repeat count above 1 wins even when a duration is
        /// set. Otherwise a duration above 0.033 is used, then the Animation, and failing all of
        /// these the effect breaks at once. For example, 播放次数 = 1 and 播放时长 = 0.5 start the timeout
        /// watcher, and the Animation's own end is ignored.
        /// </summary>
        protected virtual void Start()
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
            else if (null != 动画)
            {
                // The clip is started before watching. Playing is tested before the first yield,
                // so with no default clip the watcher ends, notifies and may destroy within this
                // same frame.
                动画.Play();
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        /// <summary>
        /// Uses the same choice as Start for an effect being reused. The animation branch needs a
        /// clip and plays it by name with StopSameLayer. Coroutines that are already running are
        /// not stopped here, so calling this while an earlier watcher is active leaves both
        /// running.
        /// </summary>
        public virtual void ReStart()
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
            else if (null != 动画 && null != 动画.clip)
            {
                动画.Play(动画.clip.name, PlayMode.StopSameLayer);
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        /// <summary>
        /// Stopping all coroutines means a disabled effect never raises OnOvered from its watchers.
        /// The sound array is cleared after detaching, so later teardown paths skip it.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
            if (挂载音效!=null)
            {
                for (int i=0;i<挂载音效.Length;i++)
                {
                    挂载音效[i].ChangeParent(null);
                }
                挂载音效 = null;
            }
        }

        /// <summary>
        /// 立即结束
        /// </summary>
        public virtual void Break()
        {
            //停止所有协程
            StopAllCoroutines();

            //事件
            if (null != OnOvered)
            {
                // Listeners run before the sounds are detached and the object is destroyed, so
                // they still see the effect with its sounds attached.
                OnOvered(this);
            }

            //释放音效
            StopAllCoroutines();
            // Each sound goes through ChangeParent(null) before the GameObject is destroyed. The
            // array is then nulled, so no later path repeats the loop.
            if (挂载音效 != null)
            {
                for (int i = 0; i < 挂载音效.Length; i++)
                {
                    挂载音效[i].ChangeParent(null);
                }
                挂载音效 = null;
            }

            if (this is ModelOutlineEffect || this is SkinColorEffect)
            {
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Looks for an Animation in three places: the field, then a component on this GameObject,
        /// then a newly added component. The clip is registered under its own name only if that
        /// name is absent. It is then made the default clip, which is the clip that Playing, Overed
        /// and ReStart use.
        /// </summary>
        public virtual void CreateAnimInst(AnimationClip clip)
        {
            if (null == 动画)
            {
                动画 = GetComponent<Animation>();
            }
            if (null == 动画)
            {
                动画 = gameObject.AddComponent<Animation>();
            }
            if (null != 动画)
            {
                if (null == 动画.GetClip(clip.name))
                {
                    动画.AddClip(clip, clip.name);
                }
                动画.clip = clip;
                动画.playAutomatically = true;
            }
        }

        /// <summary>
        /// 开始跟随
        /// </summary>
        /// <param name="followObj"></param>
        /// <param name="fm"></param>
        /// <param name="ps"></param>
        public void DoFollow(MovableBase followObj, 特效跟随方式 fm, params object[] ps)
        {
            // With no target or no controller there is nothing to place against, so the effect
            // ends immediately.
            if (null == followObj || null == followObj.Controller)
            {
                Break();
                return;
            }

            Transform followTrans = followObj.CtrlTrans;
            Vector3 bounds = followObj.MoveBoxSize;
            Vector3 randomOffset = Vector3.zero;
            bool isOwner = false;
            // isOwner is set for the four 跟随 modes. It decides whether DoFollow only places the
            // effect once, or whether the coroutine below keeps it attached every frame.
            switch (fm)
            {
                case 特效跟随方式.生物原点跟随:
                case 特效跟随方式.目标原点跟随:
                case 特效跟随方式.生物随机区域跟随:
                case 特效跟随方式.目标随机区域跟随:
                    isOwner = true;
                    break;
            }

            // For the two random-area modes on a CharacterActor, the model row from ModelLuaTable
            // gives a centre: BodyOPRate scaled axis by axis by MoveBoxSize. Each axis is then
            // drawn within centre ± BodyRadius. Example: BodyOPRate (0,0.5,0), box (2,4,1) and
            // BodyRadius (0.5,1,0) give x in [-0.5,0.5], y in [1,3] and z = 0. Non-characters and
            // missing rows keep a zero offset.
            switch (fm)
            {
                case 特效跟随方式.生物随机区域不跟随:
                case 特效跟随方式.生物随机区域跟随:
                    CharacterActor followActor = followObj as CharacterActor;
                    if (null != followActor)
                    {
                        ModelLuaTable.ValDesc modelDesc = ModelLuaTable.Inst[followActor.ModelID];
                        if (null != modelDesc)
                        {
                            Vector3 oriCentre = modelDesc.BodyOPRate;
                            Vector3 halfSize = modelDesc.BodyRadius;
                            Vector3 centre = new Vector3(oriCentre.x * bounds.x, oriCentre.y * bounds.y, oriCentre.z * bounds.z);
                            randomOffset = new Vector3(Random.Range(centre.x - halfSize.x, centre.x + halfSize.x),
                                Random.Range(centre.y - halfSize.y, centre.y + halfSize.y),
                                Random.Range(centre.z - halfSize.z, centre.z + halfSize.z));
                        }
                    }
                    break;
            }
            // Depth is forced to 1, so 位置偏移比例.z acts as an absolute z offset while x and y scale
            // by the box. For example, box (2,4,3) with ratio (0.5,0.25,0.1) gives an offset of
            // (1,1,0.1).
            bounds.z = 1f;
            Vector3 offset = new Vector3(bounds.x * 位置偏移比例.x, bounds.y * 位置偏移比例.y, bounds.z * 位置偏移比例.z);
            // Modes that do not follow add the target's local position once. Following modes keep
            // only the offsets here, because the coroutine adds the owner's world position every
            // frame.
            if (!isOwner)
            {
                CachedTrans.localPosition = followTrans.localPosition + randomOffset + offset;
            }
            else
            {
                CachedTrans.localPosition = randomOffset + offset;
            }
            // The target's scale is copied with every axis made positive, so a mirrored target
            // does not flip the effect here. Mirroring comes only from the follow loop.
            Vector3 scale = followTrans.localScale;
            scale.x = Mathf.Abs(scale.x);
            scale.y = Mathf.Abs(scale.y);
            scale.z = Mathf.Abs(scale.z);
            CachedTrans.localScale = scale;

            // Unity does not start a coroutine on an inactive GameObject, so the follow loop is
            // started only when this object is active.
            if (gameObject.activeSelf)
            {
                StartCoroutine(DoCheckFollowDir(followObj.Controller, offset.x, isOwner, ps));
            }
        }

        /// <summary>
        /// While the owner Transform still exists (Unity's null check turns true once it is
        /// destroyed), the effect is placed every frame at the owner's world position plus the
        /// stored offset. If the owner's localScale.z is negative, the offset's x and z are
        /// negated, the rotation becomes QuayRoatY180 and the x scale is negated. For example,
        /// offset (1,2,0.5) becomes (-1,2,-0.5). When follow is false, the coroutine ends at once.
        /// </summary>
        protected virtual IEnumerator DoCheckFollowDir(GameObject ownerObj, float offsetX, bool follow, params object[] ps)
        {
            if (follow)
            {
                Vector3 oriPos = CachedTrans.localPosition;
                Vector3 pos = oriPos;
                Vector3 oriScale = CachedTrans.localScale;
                Transform ownerTrans = ownerObj.transform;
                while (null != ownerTrans)
                {
                    Vector3 ownerPos = ownerTrans.position;
                    Quaternion roat = CachedTrans.localRotation;
                    Vector3 scale = oriScale;
                    if (ownerTrans.localScale.z >= 0f)
                    {
                        pos = oriPos;
                        roat = SharedGlobalParams.IdentityQuat;
                    }
                    else
                    {
                        pos.x = -oriPos.x;
                        pos.z = -oriPos.z;
                        roat = SharedGlobalParams.QuayRoatY180;
                        scale.x = -oriScale.x;
                    }
                    CachedTrans.position = ownerPos + pos;
                    CachedTrans.localRotation = roat;
                    CachedTrans.localScale = scale;
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public virtual bool Playing
        {
            get
            {
                // Counts as playing only while a default clip exists and is playing under its own
                // name. No Animation or no clip counts as not playing.
                if (null != 动画 && null != 动画.clip && 动画.IsPlaying(动画.clip.name))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否已经结束
        /// </summary>
        public virtual bool Overed
        {
            get
            {
                // The exact inverse of Playing, so an effect without a clip counts as finished.
                if (null != 动画 && null != 动画.clip && 动画.IsPlaying(动画.clip.name))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 检测播放次数
        /// </summary>
        /// <returns></returns>
        protected IEnumerator DoCheckTimesOvered()
        {
            // Runs 播放次数 passes back to back. Each pass waits for the duration, or for a replay of
            // the default clip. Here the duration test is against 0 rather than 0.033. Passes run
            // in check-only mode, so OnOvered and destruction happen once, after the last pass.
            // For example, 3 passes of 0.5 take about 1.5 seconds.
            int times = 播放次数;
            while (times > 0)
            {
                if (播放时长 > 0)
                {
                    yield return StartCoroutine(DoCheckTimeouted(true));
                }
                else
                {
                    if (null != 动画 && null != 动画.clip)
                    {
                        动画.Play(动画.clip.name, PlayMode.StopSameLayer);
                    }
                    yield return StartCoroutine(DoCheckAnimOvered(true));
                }
                times--;
            }

            if (null != OnOvered)
            {
                OnOvered(this);
            }

            // Without 结束后自动销毁, the object stays alive after OnOvered, and a listener must remove
            // or reuse it.
            if (结束后自动销毁)
            {
                if (挂载音效 != null)
                {
                    for (int i = 0; i < 挂载音效.Length; i++)
                    {
                        挂载音效[i].ChangeParent(null);
                    }
                    挂载音效 = null;
                }
                if (this is ModelOutlineEffect || this is SkinColorEffect)
                {
                    Destroy(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// The countdown subtracts Time.deltaTime after each yielded frame, so the wait follows
        /// scaled time and rounds up to whole frames. For example, 0.1 at 0.03 per frame runs 0.07,
        /// 0.04, 0.01, -0.02 and ends after 4 frames.
        /// </summary>
        protected IEnumerator DoCheckTimeouted(bool onlyCheck)
        {
            float timer = 播放时长;
            while (timer > 0f)
            {
                yield return 0;
                timer -= Time.deltaTime;
            }
            
            // onlyCheck is true for the passes inside DoCheckTimesOvered. Only the standalone use
            // notifies and may destroy.
            if (!onlyCheck)
            {
                if (null != OnOvered)
                {
                    OnOvered(this);
                }

                if (结束后自动销毁)
                {
                    if (挂载音效 != null)
                    {
                        for (int i = 0; i < 挂载音效.Length; i++)
                        {
                            挂载音效[i].ChangeParent(null);
                        }
                        挂载音效 = null;
                    }
                    if (this is ModelOutlineEffect || this is SkinColorEffect)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses override Playing and Overed, so this same loop watches frame sprites or
        /// particles.
        /// </summary>
        protected IEnumerator DoCheckAnimOvered(bool checkOnly)
        {
            while (Playing && !Overed)
            {
                yield return 0;
            }
            
            if (!checkOnly)
            {
                if (null != OnOvered)
                {
                    OnOvered(this);
                }

                if (结束后自动销毁)
                {
                    if (挂载音效 != null)
                    {
                        for (int i = 0; i < 挂载音效.Length; i++)
                        {
                            挂载音效[i].ChangeParent(null);
                        }
                        挂载音效 = null;
                    }
                    if (this is ModelOutlineEffect || this is SkinColorEffect)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Checked every frame. A missing 挂载对象 or controller ends the effect, so an effect that is
        /// never given a mount breaks on its first Update unless a subclass exempts it.
        /// </summary>
        protected virtual void Update()
        {
            if (null == 挂载对象 || null == 挂载对象.Controller)
            {
                Break();
            }
        }
    }
}
