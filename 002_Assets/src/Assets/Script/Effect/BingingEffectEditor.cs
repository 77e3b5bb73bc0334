/*
 * Stores editor selections for binding an effect: a model ID, an animation group ID, a bind point
 * type, and animation clips keyed by name. Unity does not serialize a Dictionary, so the
 * serialization callbacks copy it into two parallel lists before saving and rebuild it from them
 * after loading. The indexer reads and writes only the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class BingingEffectEditor : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        [HideInInspector]
        private int mModelID;

        [HideInInspector]
        [SerializeField]
        private int mAnimGroupID;

        [HideInInspector]
        [SerializeField]
        private 虚拟节点效果类型 mLastBindPointType = 虚拟节点效果类型.max;

        /// <summary>
        /// Working copy. Its contents persist only through mAnimClipNames and mAnimClips.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private Dictionary<string, AnimationClip> mAnimClipList = new Dictionary<string, AnimationClip>();

        [HideInInspector]
        [SerializeField]
        private List<string> mAnimClipNames = new List<string>();

        [HideInInspector]
        [SerializeField]
        private List<AnimationClip> mAnimClips = new List<AnimationClip>();

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Both lists are cleared first, so they mirror the dictionary exactly, pair by pair at
            // the same index.
            mAnimClipNames.Clear();
            mAnimClips.Clear();
            foreach (KeyValuePair<string, AnimationClip> pair in mAnimClipList)
            {
                mAnimClipNames.Add(pair.Key);
                mAnimClips.Add(pair.Value);
            }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            mAnimClipList = new Dictionary<string, AnimationClip>();
            // Pairs up only as far as the shorter list reaches. Null names are dropped, and for a
            // repeated name the later clip wins.
            int count = Mathf.Min(mAnimClipNames.Count, mAnimClips.Count);
            for (int i = 0; i < count; i++)
            {
                if (mAnimClipNames[i] != null)
                {
                    mAnimClipList[mAnimClipNames[i]] = mAnimClips[i];
                }
            }
        }

        public int ModelID
        {
            get
            {
                return mModelID;
            }
            set
            {
                mModelID = value;
            }
        }

        public int AnimGroupID
        {
            get
            {
                return mAnimGroupID;
            }
            set
            {
                mAnimGroupID = value;
            }
        }

        public 虚拟节点效果类型 BindPointType
        {
            get
            {
                return mLastBindPointType;
            }
            set
            {
                mLastBindPointType = value;
            }
        }

        public AnimationClip this[string name]
        {
            get
            {
                // A missing name gives null instead of throwing.
                if (mAnimClipList.ContainsKey(name))
                {
                    return mAnimClipList[name];
                }
                return null;
            }
            set
            {
                // Removing before adding lets the setter replace an existing clip, since Add alone
                // would throw on a duplicate key.
                if (mAnimClipList.ContainsKey(name))
                {
                    mAnimClipList.Remove(name);
                }

                mAnimClipList.Add(name, value);
            }
        }
    }
}
