/*
 * Keeps hidden-weapon projectiles keyed by a dynamic ID string. Each object is set up from the
 * data table entry for its weapon ID and level. Deletions can be queued with DeleteDelay and are
 * then applied by CheckDelayDelete. OnHWRelease handles a release event: it creates the projectile
 * unattached, copies the flight data from the event, links it to the owner's model animation, runs
 * the queued deletions and then calls AttachNoActiveObjects.
 */
using System.Collections.Generic;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView;
using UnityEngine;

namespace Assets.Script.Objects.Movables
{
    public class HideWeaponManager : ObjectManager<HideWeaponManager, HideWeaponObject, string>
    {
        private List<string> mDelayDeleteObjs = new List<string>();

        public HideWeaponManager()
        {
        }

        /// <summary>
        /// Finds or creates the object, then reloads its metadata for the given id and level. If
        /// the table has no entry, the object is deleted, even one that already existed, and null
        /// is returned.
        /// </summary>
        public HideWeaponObject New(string dynID, int id = -1, int lvl = 0, bool attach = true)
        {
            HideWeaponObject p = Find(dynID);
            if (null == p)
            {
                p = new HideWeaponObject();
                Add(dynID, p, attach);
                p.DynamicID = dynID;
            }

            if (null != p)
            {
                p.MetaData = HideWeaponLuaTable.Inst[id, lvl];
                if (null == p.MetaData)
                {
                    Debug.LogError("未知的暗器数据（" + id + "," + lvl + "）");
                    Delete(dynID);
                    return null;
                }

                p.ModelID = id;
                p.Lvl = lvl;
            }

            return p;
        }

        /// <summary>
        /// 删除一个暗器对象
        /// </summary>
        /// <param name="dynID">游戏世界的唯一ID</param>
        public bool Delete(string dynID)
        {
            var p = Find(dynID);
            if (null == p)
            {
                return false;
            }

            var bRet = Remove(dynID);
            return bRet;
        }

        /// <summary>
        /// The ID is only queued here; nothing is removed until CheckDelayDelete runs.
        /// </summary>
        public void DeleteDelay(string dynID)
        {
            mDelayDeleteObjs.Add(dynID);
        }

        public void RemoveAllWeapon()
        {
            RemoveAll();
        }

        /// <summary>
        /// When the ID is missing and exactly three extra arguments are given, they are converted
        /// to id, level and attach, and the object is created through New.
        /// </summary>
        public HideWeaponObject Find(string dynID, params object[] ps)
        {
            HideWeaponObject p = base.Find(dynID);
            if (null == p && ps.Length == 3)
            {
                return New(dynID, System.Convert.ToInt32(ps[0]), System.Convert.ToInt32(ps[1]), System.Convert.ToBoolean(ps[2]));
            }
            return p;
        }

        public bool AttachObj(HideWeaponObject p)
        {
            var bRet = (p == Attach(p));
            return bRet;
        }

        public bool DetachObj(HideWeaponObject p)
        {
            var bRet = (p != Detach(p));
            return !bRet;
        }

        /// <summary>
        /// Deletes every queued ID, including unknown ones, which Delete just ignores, and then
        /// empties the queue.
        /// </summary>
        public void CheckDelayDelete()
        {
            if (mDelayDeleteObjs.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < mDelayDeleteObjs.Count; ++i)
            {
                Delete(mDelayDeleteObjs[i]);
            }
            mDelayDeleteObjs.Clear();
        }

        public void OnHWRelease(HWReleaseEvent e)
        {
            // The projectile is created unattached. It stops here if the weapon data lookup fails.
            HideWeaponObject hw = AutoSingleT<HideWeaponManager>.Inst.New(e.DynamicID, e.ModelID, e.Lvl, false);
            if (null == hw)
            {
                return;
            }

            IActor owner = CharaActorManager.FindActor(e.ActorID);

            hw.Speed = e.Speed;
            hw.EndPos = e.EndPos;
            hw.StartSpeedY = e.StartSpeedY;
            hw.StartPos = e.StartPos;
            hw.OwnerSceneObj = owner;

            // The model animation is only looked up when the owning actor is found; otherwise
            // CharaModelCtrl keeps its current value.
            if (null != owner)
            {
                hw.CharaModelCtrl = owner.Controller.GetComponentInChildren<H2DCharacterModelAnimation>();
            }

            hw.InSceneRect = H2DLocalPlayerController.LocalPlayerController.InSceneRect;

            CheckDelayDelete();

            AttachNoActiveObjects();
        }
    }
}
