/*
 * Runs a mount-bound base effect in which, while the mount or its controller is missing, the two
 * 暗器 effect types stay alive and every other type gets the base check that ends it.
 */
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Events
{
    /// <summary>
    /// 物件绑定的特效
    /// </summary>
    public class ObjectEventEffect : EffectEvent
    {
        protected override void Update()
        {
            if (null == 挂载对象 || null == 挂载对象.Controller)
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
