/*
 * Finds a controller template GameObject by name. It looks first among the children of the current
 * scene model's template holder, then in Resources.
 */
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.Logic;
using Assets.Script.Logic.Models;
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Shared
{
    public class SharedResLoadHelper : AutoSingleT<SharedResLoadHelper>
    {
        public const string mCtrlPath = "PrefabObject/Controllers/";
        public const string mEffectPath = "PrefabObject/Effect/";
        public const string mHWPath = "PrefabObject/HideWeapon/";
        public const string mEEPath = "PrefabObject/EventEffects/";
        public const string mAnimPath = "Animations/";

        public static GameObject LoadCtrlsTemp(string tempName)
        {
            var inst = InSceneLogicModel.Inst;
            // Without a scene model there is nowhere to search, so null is returned before
            // Resources is tried.
            if (null == inst)
            {
                return null;
            }

            // Find matches a direct child name or a slash-separated path below CtrlsTemplate.
            Transform ctrl = inst.CtrlsTemplate.transform.Find(tempName);
            if (null == ctrl)
            {
                // Example: tempName "Foo" loads "PrefabObject/Controllers/Foo". The loaded
                // template itself is returned, not an instantiated copy.
                GameObject obj = Resources.Load(mCtrlPath + tempName) as GameObject;
                if (null == obj)
                {
                    Debug.LogError("resources中找不到控制器:" + tempName);
                    return null;
                }
                ctrl = obj.transform;
                Resources.UnloadUnusedAssets();
            }

            return ctrl.gameObject;
        }
    }

}
