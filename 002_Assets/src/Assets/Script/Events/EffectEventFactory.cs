/*
 * Builds EffectEvent instances for an event type, reusing pooled effect GameObjects when one is
 * available and otherwise loading them through EffectResourceManager. Create checks the scene, the
 * character and the table row, resolves the effect name with ParseEffectName, takes a pooled
 * instance by that name and picks the owner to follow from the row's follow mode. A pooled
 * instance is set up at once by SettingEffect and passed to the callback. Otherwise the load
 * request carries its state in an object array, which OnEffectLoaded unpacks by index. CacheEffect
 * returns instances to per-name queues under one shared parent.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Objects.Movables;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Loader;
using Assets.Script.Logic.Models;
using Assets.Script.Effect;

namespace Assets.Script.Events
{
    /// <summary>
    /// Only static members are declared here, so every caller shares the same pools, templates and
    /// cache parent.
    /// </summary>
    internal class EffectEventFactory
    {
        /// <summary>
        /// Receives the created event, or null on the failure paths that report back to the caller.
        /// </summary>
        public delegate void LoadedEventHandler(EffectEvent e);

        /// <summary>
        /// Shared parent of every pooled instance; created on first use by CacheEffect or Create,
        /// and destroyed by ClearEffectCached.
        /// </summary>
        private static Transform EffectCacheObject = null;
        /// <summary>
        /// Inactive instances queued by GameObject name; the name must equal the effect name Create
        /// looks up, which is why Create and OnEffectLoaded rename instances to the effect name.
        /// </summary>
        private static Dictionary<string, Queue<GameObject>> FreedEffectList = new Dictionary<string, Queue<GameObject>>();
        /// <summary>
        /// Per-name local pose that CacheEffect restores before pooling: Bgein is used as position,
        /// Middle as scale and End as rotation.
        /// </summary>
        private static Dictionary<string, ThreeData<Vector3, Vector3, Quaternion>> EffectMetaTrans = new Dictionary<string,ThreeData<Vector3,Vector3,Quaternion>>();
        /// <summary>
        /// Loaded prefab transforms keyed by effect name; their local pose is the reset pose
        /// applied when a pooled instance is reused.
        /// </summary>
        private static Dictionary<string, Transform> EffectTemplates = new Dictionary<string, Transform>();

        /// <summary>
        /// Deactivates the instance and reparents it under the cache object before queuing it, so a
        /// pooled effect stops showing and no longer moves with its former owner; a null argument
        /// is ignored.
        /// </summary>
        public static void CacheEffect(GameObject go)
        {
            if (null == go) { return; }
            if (null == EffectCacheObject) { GameObject go0 = new GameObject("EffectCacheObject"); EffectCacheObject = go0.transform; }
            string goName = go.name;
            Transform goTrans = go.transform;
            go.SetActive(false);
            goTrans.parent = EffectCacheObject;
            // Restores the stored pose, when there is one, so the instance waits in the pool with
            // known local values rather than where it was released.
            if (EffectMetaTrans.ContainsKey(goName))
            {
                ThreeData<Vector3, Vector3, Quaternion> metaTrans = EffectMetaTrans[goName];
                goTrans.localPosition = metaTrans.Bgein;
                goTrans.localScale = metaTrans.Middle;
                goTrans.localRotation = metaTrans.End;
            }
            // Each name gets its queue on first use; later instances with that name join the same
            // queue in FIFO order.
            if (FreedEffectList.ContainsKey(goName)) { FreedEffectList[goName].Enqueue(go); }
            else
            {
                Queue<GameObject> que = new Queue<GameObject>();
                que.Enqueue(go);
                FreedEffectList.Add(goName, que);
            }
        }

        /// <summary>
        /// Clears the queues, then destroys the parent, which in Unity also destroys every pooled
        /// child; EffectTemplates and EffectMetaTrans are kept.
        /// </summary>
        public static void ClearEffectCached()
        {
            FreedEffectList.Clear();
            if (null != EffectCacheObject) { GameObject.Destroy(EffectCacheObject.gameObject); }
            EffectCacheObject = null;
        }

        /// <summary>
        /// Returns the event directly only when a pooled instance was used; when the effect must be
        /// loaded it returns null and the result arrives later through callback. The extra ps go on
        /// to ParseEffectName, SettingEffect and DoFollow.
        /// </summary>
        public static EffectEvent Create(事件特效类型 t, MovableBase chara, MovableBase target, LoadedEventHandler callback, params object[] ps)
        {
            // These early checks reply null through the callback, so a caller waiting on it still
            // gets an answer.
            if (null == InSceneLogicModel.Inst) { if (null != callback) { callback(null); } return null; }
            if (null == chara || null == chara.Controller) { if (null != callback) { callback(null); } return null; }
            EffectEventLuaTable.ValDesc data = EffectEventLuaTable.Inst[t];
            if (null == data) { Debug.LogWarning("找不到效果事件数据，未知的类型：" + t.ToString()); if (null != callback) { callback(null); } return null; }
            int[] snds;
            int[] evtSnds;
            // Resolves the asset name plus any extra sound id lists that ps selects, for example a
            // buff's Sounds for 获得状态特效.
            string effectName = ParseEffectName(t, data, out snds, out evtSnds, ps);
            if (string.IsNullOrEmpty(effectName)) { if (null != callback) { callback(null); } return null; }
            if(null == EffectCacheObject) { GameObject go = new GameObject("EffectCacheObject"); EffectCacheObject = go.transform; }
            bool usedCache = false;

            GameObject faObj = null;
            Transform faTemp = null;
            // Takes the oldest pooled instance for this name; a missing or empty queue leaves
            // faObj null, which sends Create down the load path below.
            if (FreedEffectList.ContainsKey(effectName))
            {
                Queue<GameObject> que = FreedEffectList[effectName];
                if (que.Count > 0)
                {
                    faObj = que.Dequeue();
                    Transform tpl;
                    // The reset pose comes from the loaded template when one is known; otherwise
                    // it is the instance's own transform, so SettingEffect keeps the instance's
                    // current local position and rotation.
                    faTemp = EffectTemplates.TryGetValue(effectName, out tpl) && null != tpl ? tpl : faObj.transform;
                    usedCache = true;
                }
            }

            MovableBase followObj = null;
            Vector3 followScale = Vector3.one;
            // Follow modes that name the character attach to chara, and those that name the target
            // attach to target; the owner's local scale is later multiplied into the effect's
            // scale.
            switch (data.FollowMode)
            {
                case 特效跟随方式.生物原点不跟随:
                case 特效跟随方式.生物随机区域不跟随:
                case 特效跟随方式.生物原点跟随:
                case 特效跟随方式.生物随机区域跟随:
                    {
                        if (null == chara || null == chara.Controller)
                        {
                            // A dequeued instance is destroyed here rather than put back in its
                            // queue.
                            if (null != faObj) { GameObject.Destroy(faObj); }
                            return null;
                        }
                        followObj = chara;
                        followScale = chara.CtrlTrans.localScale;
                    }
                    break;
                case 特效跟随方式.目标原点不跟随:
                case 特效跟随方式.目标随机区域不跟随:
                case 特效跟随方式.目标原点跟随:
                case 特效跟随方式.目标随机区域跟随:
                    {
                        if (null == target || null == target.Controller)
                        {
                            if (null != faObj) { GameObject.Destroy(faObj); }
                            return null;
                        }
                        followObj = target;
                        followScale = target.CtrlTrans.localScale;
                    }
                    break;
            }
            EffectEvent effEvt = null;
            // Load path: sounds are placed at the owner's local position now, and the argument
            // array is packed for OnEffectLoaded, which reads each slot by index. The order here
            // and there must stay in step.
            if (null == faObj)
            {
                Vector3 v = followObj.CtrlTrans.localPosition;
                List<SoundController> ll = new List<SoundController>();
                SoundController[] snd = SoundController.CreateSound(v, data.Sounds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                snd = SoundController.CreateSound(v, snds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                snd = SoundController.CreateSound(v, evtSnds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                EffectResourceManager.OnLoadEffect(effectName, new EffectResourceManager.LoadedEventHandler(OnEffectLoaded), new object[] { callback, t, chara, target, followObj, followScale, data, ll.ToArray(), ps });
            }
            else
            {
                // Renaming keeps the pool key equal to the effect name for when the instance is
                // cached again, and AddEffect registers it with the scene model.
                faObj.name = effectName;
                if (null != InSceneLogicModel.Inst) { InSceneLogicModel.Inst.AddEffect(faObj); }
                faObj.SetActive(true);
                Transform faTrans = faObj.transform;
                List<SoundController> ll = new List<SoundController>();
                // On this path sounds are created against the instance's transform instead of a
                // position.
                SoundController[] snd = SoundController.CreateSound(faTrans, data.Sounds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                snd = SoundController.CreateSound(faTrans, snds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                snd = SoundController.CreateSound(faTrans, evtSnds);
                if (null != snd && snd.Length > 0) { ll.AddRange(snd); }
                // usedCache is true here, so SettingEffect calls ReStart on the reused effect.
                effEvt = SettingEffect(t, usedCache, chara, target, faObj, null != faTemp ? faTemp : faObj.transform, followObj, followScale, data, ll.ToArray(), ps);
                if (null != callback) { callback(effEvt); }
            }
            return effEvt;
        }

        /// <summary>
        /// Finishes the load path of Create. ps must keep the order packed there: callback, type,
        /// character, target, follow owner, owner scale, table row, sounds, extra arguments.
        /// </summary>
        private static void OnEffectLoaded(GameObject loaded, params object[] ps)
        {
            // A failed load destroys the sounds created before the request and replies null.
            if (null == loaded)
            {
                SoundController[] lostSnds = ps[7] as SoundController[];
                if (null != lostSnds) { for (int i = 0; i < lostSnds.Length; i++) { if (null != lostSnds[i]) { GameObject.Destroy(lostSnds[i].gameObject); } } }
                LoadedEventHandler lostCallback = ps[0] as LoadedEventHandler;
                if (null != lostCallback) { lostCallback(null); }
                return;
            }
            LoadedEventHandler callback = ps[0] as LoadedEventHandler;
            // The type arrives boxed and is unboxed as its underlying int before the enum cast.
            事件特效类型 et = (事件特效类型)((int)(ps[1]));
            MovableBase mChara = ps[2] as MovableBase;
            MovableBase target = ps[3] as MovableBase;
            MovableBase followObj = ps[4] as MovableBase;
            Vector3 followScale = (Vector3)(ps[5]);
            EffectEventLuaTable.ValDesc vd = ps[6] as EffectEventLuaTable.ValDesc;
            SoundController[] sounds = ps[7] as SoundController[];
            object[] paras = ps[8] as object[];

            // A new clone is made for each request; the loaded object itself is not shown and is
            // recorded as the template whose pose later reused instances take on.
            GameObject go = GameObject.Instantiate(loaded) as GameObject;
            // Instantiate gives the clone a suffixed name, so the name is reset to the one the
            // pool keys on.
            go.name = loaded.name;
            EffectTemplates[go.name] = loaded.transform;
            if (null != InSceneLogicModel.Inst) { InSceneLogicModel.Inst.AddEffect(go); }
            go.SetActive(true);
            // usedCache is false, so a fresh instance is not restarted and relies on its own
            // Start.
            EffectEvent ee = SettingEffect(et, false, mChara, target, go, loaded.transform, followObj, followScale, vd, sounds, paras);
            if (null != callback)
            {
                callback(ee);
            }
        }

        /// <summary>
        /// Sets the instance's pose, attaches sounds, picks an animation and starts following. When
        /// it returns null it first destroys the sounds passed in, so they are not left behind.
        /// </summary>
        private static EffectEvent SettingEffect(事件特效类型 t, bool usedCache, MovableBase chara, MovableBase target, GameObject faObj, Transform faTemp,
            MovableBase followObj, Vector3 localScale, EffectEventLuaTable.ValDesc data, SoundController[] snds, params object[] ps)
        {
            if (null == faObj || null == followObj || null == followObj.Controller)
            {
                if (null != snds) { for (int i = 0; i < snds.Length; i++) { if (null != snds[i]) { GameObject.Destroy(snds[i].gameObject); } } }
                return null;
            }
            Transform faObjTrans = faObj.transform;
            faObjTrans.localPosition = faTemp.localPosition;
            // Scale is the template scale times the absolute owner scale, so a mirrored owner
            // enlarges the effect without flipping it; for example template (1,1,1) and owner
            // (-2,2,2) give (2,2,2).
            faObjTrans.localScale = new Vector3(faTemp.localScale.x * Mathf.Abs(localScale.x), faTemp.localScale.y * Mathf.Abs(localScale.y), faTemp.localScale.z * Mathf.Abs(localScale.z));
            faObjTrans.localRotation = faTemp.localRotation;
            // The instance must carry an EffectEvent component; without one, the instance and its
            // sounds are destroyed.
            EffectEvent ee = faObj.GetComponent<EffectEvent>();
            if (null == ee)
            {
                GameObject.Destroy(faObj);
                if (null != snds) { for (int i = 0; i < snds.Length; i++) { if (null != snds[i]) { GameObject.Destroy(snds[i].gameObject); } } }
                Debug.LogWarning("没有挂载事件效果组件：" + data.Effect);
                return null;
            }
            // Sounds are handed to ChangeParent with the effect's transform and stored on the
            // event.
            if (null != snds) { for (int i = 0; i < snds.Length; i++) { snds[i].ChangeParent(faObjTrans); } ee.挂载音效 = snds; }
            ee.类型 = t;

            if (null != data.Anims && data.Anims.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so x is always a valid index;
                // for example three clips give 0, 1 or 2.
                int x = UnityEngine.Random.Range(0, data.Anims.Length);
                string aniAct = data.Anims[x];
                if (!string.IsNullOrEmpty(aniAct))
                {
                    AnimationClip ac = EffectResourceManager.FindAnimClip(aniAct);
                    if (null != ac) { ee.CreateAnimInst(ac); }
                }
            }
            // Floating text is filled by a coroutine, because SetText waits until a text component
            // exists.
            if (ee is FloatingTextEffect)
            {
                FloatingTextEffect fte = ee as FloatingTextEffect;
                fte.StartCoroutine(fte.SetText(ps));
            }
            // Only reused instances are restarted; new instances rely on their own Start.
            if (usedCache) { ee.ReStart(); }
            ee.挂载对象 = followObj;

            ee.DoFollow(followObj, data.FollowMode, ps);
            return ee;
        }

        /// <summary>
        /// Maps an event type to an asset name; an empty return makes Create stop. Some cases also
        /// set sound id lists or add a suffix chosen by ps.
        /// </summary>
        private static string ParseEffectName(事件特效类型 t, EffectEventLuaTable.ValDesc data, out int[] sounds, out int[] eventSounds, params object[] ps)
        {
            sounds = null;
            eventSounds = null;
            switch (t)
            {
                case 事件特效类型.瞬移开始特效:
                case 事件特效类型.瞬移结束特效:
                    {
                        return data.Effect;
                    }
                case 事件特效类型.普通被击特效:
                case 事件特效类型.致命被击特效:
                case 事件特效类型.暴击被击特效:
                case 事件特效类型.致命暴击被击特效:
                    {
                        if (string.IsNullOrEmpty(data.Effect)) { return string.Empty; }
                        // With two ints, the hidden weapon row found by ps[1] comes first. For
                        // example, ps = {skillId, hwId} with a matching hidden weapon row gives
                        // data.Effect + its BeAttackEffect and its sounds; the skill row from
                        // ps[0] is used only when there is no such row.
                        if (ps.Length == 2 && ps[0] is int && ps[1] is int)
                        {
                            HideWeaponLuaTable.ValDesc vd0 = HideWeaponLuaTable.Inst[(int)(ps[1]), 1];
                            if (null != vd0) { sounds = vd0.BeAttackSound; return data.Effect + vd0.BeAttackEffect; }
                            SkillLuaTable.ValDesc vd1 = SkillLuaTable.Inst[(int)(ps[0])];
                            if (null != vd1) { sounds = vd1.BeAttackSound; return data.Effect + vd1.BeAttackEffect; }
                        }
                        else if (ps.Length == 1 && ps[0] is string) { return data.Effect + ps[0]; }
                        return data.Effect;
                    }
                case 事件特效类型.普通被击冒字:
                case 事件特效类型.致命被击冒字:
                case 事件特效类型.暴击被击冒字:
                case 事件特效类型.致命暴击被击冒字:
                case 事件特效类型.水系伤害冒字:
                case 事件特效类型.火系伤害冒字:
                case 事件特效类型.雷系伤害冒字:
                    {
                        return data.Effect;
                    }
                case 事件特效类型.开始释放技能特效:
                case 事件特效类型.结束释放技能特效:
                    {
                        if (string.IsNullOrEmpty(data.Effect)) { return string.Empty; }
                        if (ps.Length == 1 && ps[0] is int)
                        {
                            // With one int argument, every "<SkillID>" in the name is replaced;
                            // for example ps = {12} puts 12 in its place. Without an int argument
                            // the case leaves the switch.
                            if(data.Effect.Contains("<SkillID>")){return data.Effect.Replace("<SkillID>", ((int)(ps[0])).ToString());}
                            return data.Effect;
                        }
                    }
                    // Leaving the switch leads to the error log and the empty result at the end.
                    break;
                case 事件特效类型.暗器开始特效:
                case 事件特效类型.暗器结束特效:
                    {
                        if (string.IsNullOrEmpty(data.Effect)) { return string.Empty; }
                        if (ps.Length == 1 && ps[0] is int)
                        {
                            if (data.Effect.Contains("<HWID>")) { return data.Effect.Replace("<HWID>", ((int)(ps[0])).ToString()); }
                            return data.Effect;
                        }
                    }
                    break;
                case 事件特效类型.回血特效:
                case 事件特效类型.吸血特效:
                case 事件特效类型.升级特效:
                case 事件特效类型.跑步脚底特效:
                case 事件特效类型.起跳脚底特效:
                case 事件特效类型.落地脚底特效:
                case 事件特效类型.飞行悬浮时特效:
                case 事件特效类型.飞行移动时特效:
                case 事件特效类型.无敌特效:
                case 事件特效类型.金身特效:
                case 事件特效类型.连续击飞特效:
                case 事件特效类型.死亡特效:
                case 事件特效类型.复活特效:
                case 事件特效类型.闪避特效:
                case 事件特效类型.获得状态特效:
                case 事件特效类型.DOT特效:
                    {
                        if (string.IsNullOrEmpty(data.Effect)) { return string.Empty; }
                        if (ps.Length == 1 && ps[0] is int)
                        {
                            // The buff row chooses a suffix only for 获得状态特效 (Effect1 with Sounds)
                            // and DOT特效 (Effect2 with EventSounds); the other types in this group
                            // get plain data.Effect.
                            BufferLuaTable.ValDesc vd = BufferLuaTable.Inst[(int)(ps[0])];
                            if (null != vd)
                            {
                                if (t == 事件特效类型.获得状态特效) { sounds = vd.Sounds; return data.Effect + vd.Effect1; }
                                else if(t == 事件特效类型.DOT特效) { eventSounds = vd.EventSounds; return data.Effect + vd.Effect2; }
                            }
                        }else if(ps.Length == 1 && ps[0] is string) { return data.Effect + ps[0]; }
                        return data.Effect;
                    }
                case 事件特效类型.瞬移开始冒字:
                case 事件特效类型.瞬移结束冒字:
                case 事件特效类型.回血冒字:
                case 事件特效类型.吸血冒字:
                case 事件特效类型.升级冒字:
                case 事件特效类型.开始释放技能冒字:
                case 事件特效类型.结束释放技能冒字:
                case 事件特效类型.暗器开始冒字:
                case 事件特效类型.暗器结束冒字:
                case 事件特效类型.死亡冒字:
                case 事件特效类型.复活冒字:
                case 事件特效类型.闪避冒字:
                case 事件特效类型.获得状态冒字:
                case 事件特效类型.失去状态特效:
                case 事件特效类型.失去状态冒字:
                case 事件特效类型.获得经验冒字:
                case 事件特效类型.技能经验冒字:
                case 事件特效类型.DOT图片字:
                case 事件特效类型.被反伤特效:
                case 事件特效类型.获得铜钱冒字:
                case 事件特效类型.修炼:
                case 事件特效类型.修炼经验冒字:
                    {
                        return data.Effect;
                    }
            }

            // Reached by types not listed above, and by skill or hidden weapon cases whose ps is
            // not a single int.
            Debug.LogError("未知的效果事件类型：" + t.ToString());
            return string.Empty;
        }
    }
}
