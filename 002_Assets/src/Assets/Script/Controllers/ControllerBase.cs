/*
 * Attaches a loaded character model under this object's lazily cached transform, stores animation
 * sound slots, and relays animation changes and destruction to subscribers through events.
 * Destruction is announced once, by whichever comes first of an explicit OnDestroyBefore call or
 * Unity's OnDestroy. Subclasses supply the scene object, animation controller and ground state.
 */
using Assets.Script.Effect;
using Assets.Script.Objects;
using Assets.Script.Shared;
using UnityEngine;
namespace Assets.Script.Controllers
{
    public abstract class ControllerBase:MonoBehaviour,IController
    {
        public delegate void ModelEventHandler(GameObject obj,float scale);
        public delegate void AnimEventHandler(string name);
        public delegate void DestroyEventHandler(ControllerBase sender);
        
        public event AnimEventHandler OnAnimChanged;
        public event DestroyEventHandler OnControllerDestroy;

        public GameObject 模型对象;
        Transform mAnimSoundRoot;
        SoundController[] mAnimSoundList;
        Transform mCacheTrans;
        bool mDestroyed;

        public Transform CacheTrans{get{
                if(null==mCacheTrans){
                    // The transform is fetched on first access and reused afterwards.
                    mCacheTrans=transform;
                }
                return mCacheTrans;
            }
        }
        public  Transform AnimSoundRoot{get{return mAnimSoundRoot;}set{mAnimSoundRoot=value;}}
        public  SoundController[] AnimSoundList{get{return mAnimSoundList;}set{mAnimSoundList=value;}}
        
        public virtual void OnModelLoadOvered(GameObject obj,float scale){
            // Unity's overloaded equality makes a destroyed controller compare equal to null, so
            // the newly loaded model has no owner and is destroyed instead of being left in the
            // scene.
            if(null ==this){
                Object.Destroy(obj);
                return;
            }
            var t=obj.transform;
            // Parenting comes first so the position, uniform scale and rotation set below are
            // relative to this controller.
            t.parent= CacheTrans;
            t.localPosition=Vector3.zero;
            t.localScale=new Vector3(scale,scale,scale);
            t.localRotation=SharedGlobalParams.IdentityQuat;
            模型对象=obj;
        }

        public virtual void OnAnimChangeed(string name){
            if(null!=OnAnimChanged){
                OnAnimChanged(name);
            }
        }
        /// <summary>
        /// Replays raise the same event as changes, so subscribers receive only the name and cannot
        /// tell the two apart.
        /// </summary>
        public virtual void OnAnimRePlaying(string name)
        {
            if (null != OnAnimChanged)
            {
                OnAnimChanged(name);
            }
        }
        public void OnDestroyBefore(){
            // The flag keeps subscribers from being notified twice.
            if(mDestroyed) return;
            if(null!=OnControllerDestroy){
                OnControllerDestroy(this);
            }
            mDestroyed=true;
        }
        protected virtual void OnDestroy(){
            if(!mDestroyed) OnDestroyBefore();
        }

        public abstract ISceneObject SceneObject { get; set; }
        public abstract H2DAnimController AnimController { get; }
        
        public abstract bool InGrounded { get; }
        
        public void OnTouchBegin(){}
        public void OnTouchEnded(bool inObj){}
    }
}
