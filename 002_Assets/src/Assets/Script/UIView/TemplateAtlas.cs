/*
 * Scene component that is a SingletonMBT of its own type; OnDestroy only forwards to the base.
 */
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView 
{
    class TemplateAtlas : SingletonMBT<TemplateAtlas> 
    {
        protected override void OnDestroy() { base.OnDestroy(); }
    }
}
