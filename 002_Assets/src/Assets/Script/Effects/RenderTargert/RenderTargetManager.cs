/*
 * Keeps the live render targets in a MonoBehaviour singleton on a GameObject named
 * RenderTargetRoot, which each static entry point looks up by name. BeginTexture creates the root
 * and the manager on first use, builds the target for the requested client type, lets it set up
 * its texture and camera, and returns the texture as the caller's handle. TextureChangeParams and
 * EndTexture find the target by that texture reference, and EndAll stops every target and destroys
 * the root. In between, the manager's Update drives each target's per-frame Update.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Tools;


namespace Assets.Script.Effects.RenderTargert
{
    public class RenderTargetManager : SingletonMBT<RenderTargetManager>
    {
        /// <summary>
        /// Targets in creation order, which is also the order in which Update visits them.
        /// </summary>
        List<RenderTarget> mRTList = new List<RenderTarget>();
        /// <summary>
        /// Slot number held by each character model target, keyed by target reference, so that
        /// views open at the same time get distinct slots.
        /// </summary>
        Dictionary<RenderTarget, sbyte> mRTCharaPosSolt = new Dictionary<RenderTarget, sbyte>();

        public static RenderTargetTexture BeginTexture(RTClientType t, params object[] ps)
        {
            RenderTargetManager thisMB = null;
            GameObject _root = GameObject.Find("RenderTargetRoot");
            if (null == _root)
            {
                _root = new GameObject("RenderTargetRoot");
                thisMB = _root.AddComponent<RenderTargetManager>();
                // The root is placed far off along the x axis.
                _root.transform.position = new Vector3(-1000, 0, 0);
            }
            else
            {
                // If the root exists but has no manager component, the method returns null.
                thisMB = _root.GetComponent<RenderTargetManager>();
            }
            if (null == thisMB)
                return null;

            RenderTarget rt = null;
            switch (t)
            {
                case RTClientType.skill_preview:
                    RTActiveSkillPreview rt01 = new RTActiveSkillPreview();
                    rt = rt01;
                    break;
                case RTClientType.chara_view_model:
                    RTCharaAttrModel rt02 = new RTCharaAttrModel();
                    rt = rt02;
                    // Takes the lowest slot value not yet held. For example, with slots 0 and 2
                    // taken, the new target gets 1.
                    for(int i = 0; i < 255; i++)
                    {
                        if(!thisMB.mRTCharaPosSolt.ContainsValue((sbyte)i))
                        {
                            rt02.Solt = (sbyte)i;
                            thisMB.mRTCharaPosSolt.Add(rt, (sbyte)i);
                            break;
                        }
                    }
                    break;
                case RTClientType.radar_map:
                    RadarMapRenderTarget rt03 = new RadarMapRenderTarget();
                    rt = rt03;
                    break;
                default:
                    break;
            }
            // An unknown client type and a failed setup both return null and add nothing to the
            // list.
            if (rt == null)
                return null;
            if (!rt.SetParams(ps))
                return null;
            thisMB.mRTList.Add(rt);
            return rt.Texture;
        }
        public static void TextureChangeParams(RenderTargetTexture tex, params object[] ps)
        {
            RenderTargetManager thisMB = null;
            GameObject _root = GameObject.Find("RenderTargetRoot");
            if (null == _root)
            {
                return;
            }
            else
            {
                thisMB = _root.GetComponent<RenderTargetManager>();
            }
            if (null == thisMB)
                return;

            // Matches by texture reference and changes only the first match; the target's result
            // is ignored.
            for (int i = 0; i < thisMB.mRTList.Count; i++)
            {
                if (thisMB.mRTList[i].Texture == tex)
                {
                    thisMB.mRTList[i].ChangeParams(ps);
                    break;
                }
            }
        }
        public static void EndTexture(RenderTargetTexture tex)
        {
            RenderTargetManager thisMB = null;
            GameObject _root = GameObject.Find("RenderTargetRoot");
            if (null == _root)
            {
                return;
            }
            else
            {
                thisMB = _root.GetComponent<RenderTargetManager>();
            }
            if (null == thisMB)
                return;

            for (int i = 0; i < thisMB.mRTList.Count; i++)
            {
                if (thisMB.mRTList[i].Texture == tex)
                {
                    // Frees the slot before stopping the target, so the next character model
                    // target can reuse it.
                    if(thisMB.mRTCharaPosSolt.ContainsKey(thisMB.mRTList[i]))
                    {
                        thisMB.mRTCharaPosSolt.Remove(thisMB.mRTList[i]);
                    }
                    thisMB.mRTList[i].Stop();
                    thisMB.mRTList.RemoveAt(i);
                    break;
                }
            }
        }
        public static void EndAll()
        {
            RenderTargetManager thisMB = null;
            GameObject _root = GameObject.Find("RenderTargetRoot");
            if (null == _root)
            {
                return;
            }
            else
            {
                thisMB = _root.GetComponent<RenderTargetManager>();
            }
            if (null == thisMB)
                return;

            for (int i = 0; i < thisMB.mRTList.Count; i++)
            {
                if (thisMB.mRTCharaPosSolt.ContainsKey(thisMB.mRTList[i]))
                {
                    thisMB.mRTCharaPosSolt.Remove(thisMB.mRTList[i]);
                }
                thisMB.mRTList[i].Stop();
            }
            // Once the root is destroyed, the next BeginTexture creates a fresh root and manager.
            thisMB.mRTList.Clear();
            GameObject.Destroy(_root);
        }

        void Update()
        {
            for(int i = 0; i < mRTList.Count; i++)
            {
                mRTList[i].Update();
            }
        }
    }
}
