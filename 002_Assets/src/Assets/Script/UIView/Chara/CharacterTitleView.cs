/*
 * Keeps the title sprites under this object in step with a list of (id, table entry) pairs.
 * SetBuffList picks each entry's image by the local player's IsMan flag. It reuses the sprite
 * already shown for an id, creates sprites for new ids and destroys those no longer listed. It
 * then orders them by sort value and stacks them upward by height, and with nothing to show it
 * destroys its own game object.
 */
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.U3DGUI;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Script.UIView.Chara
{
    public class CharacterTitleView : MonoBehaviour
    {
        /// <summary>
        /// Title id to (sprite, height, sort value); rebuilt on each SetBuffList call and re-filled
        /// in sort order so its enumeration drives the layout.
        /// </summary>
        private Dictionary<int, ThreeData<U3DSprite, byte, byte>> mTitleList = new Dictionary<int, ThreeData<U3DSprite, byte, byte>>();

        public void SetBuffList(List<TwoData<int, TitleLuaTable.ValDesc>> titleList)
        {
            var mainPlayer = LocalPlayer.Inst;

            // Snapshot of the previous titles; entries reused below are removed from it, so
            // whatever remains afterward is destroyed.
            var oldTitles = new Dictionary<int, ThreeData<U3DSprite, byte, byte>>();
            foreach (var idx in mTitleList.Keys)
            {
                oldTitles.Add(idx, mTitleList[idx]);
            }
            mTitleList.Clear();

            for (int i = 0; i < titleList.Count; i++)
            {
                string fileName = string.Empty;
                int writeTimeFrame = -1;
                if (mainPlayer.IsMan)
                {
                    fileName = titleList[i].Second.Image1;
                }
                else
                {
                    fileName = titleList[i].Second.Image2;
                }

                // Entries with no image for the IsMan choice are skipped, and an id left out this
                // way loses its old sprite.
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }
                var key = titleList[i].First;
                var height = titleList[i].Second.Height;
                var sort = titleList[i].Second.SortVal;
                if (oldTitles.ContainsKey(key))
                {
                    oldTitles[key].Middle = (byte)height;
                    oldTitles[key].End = (byte) sort;
                    mTitleList.Add(key, oldTitles[key]);
                    oldTitles.Remove(key);
                }
                // If an id appears twice in titleList the first occurrence wins, since by the
                // second one mTitleList already holds the key.
                if (!mTitleList.ContainsKey(titleList[i].First))
                {
                    var ch = U3DSprite.CreateSprite(UI图包类型.称号, fileName, writeTimeFrame, transform);
                    ch.Pivot = U3DSprite.Pivot_Center;
                    mTitleList.Add(titleList[i].First, new ThreeData<U3DSprite, byte, byte>(ch, (byte) height, (byte)(sort)));
                }
            }

            foreach (var data in oldTitles.Values)
            {
                Destroy(data.Bgein.gameObject);
            }
            var keyValueList = new List<KeyValuePair<int, ThreeData<U3DSprite, byte, byte>>>();
            keyValueList.AddRange(mTitleList);
            // List.Sort is not stable, so titles with equal sort values may end up in either
            // order.
            keyValueList.Sort((v1, v2) => {
                if (v1.Value.End < v2.Value.End)
                {
                    return -1;
                }
                else if (v1.Value.End > v2.Value.End)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
            // Re-adding the entries in sorted order is what the layout loop below relies on, as it
            // walks mTitleList by enumeration.
            mTitleList.Clear();
            for (int i = 0; i < keyValueList.Count; i++)
            {
                mTitleList.Add(keyValueList[i].Key, keyValueList[i].Value);
            }
            if (mTitleList.Count > 0)
            {
                // Positions stack from the origin: sort values 1, 2, 3 with heights 20, 30, 10
                // give y = 0, 20 and 50.
                var vec3 = Vector3.zero;
                foreach (var data in mTitleList.Values)
                {
                    var u3d = data.Bgein;
                    u3d.transform.localPosition = vec3;
                    vec3.y += data.Middle;
                }
            }
            else
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
