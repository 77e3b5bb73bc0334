/*
 * Holds a character's normal-attack, active and passive skill ID lists and builds two lookups from
 * them when the component wakes. Awake calls the virtual Init, where a subclass fills the lists
 * and then calls GenSlotIndex. The normal-attack lookup keeps table-known IDs in list order, and
 * the active lookup maps each skill's table Slot to a skill ID.
 */
using Assets.Script.Controllers;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Tools.DataStruc;
using Assets.Script.UIView;

using UnityEngine;
using UniLua;
using System.Collections.Generic;

namespace Assets.Script.Logic.ViewModels
{
    public class CommonSkillData : MonoBehaviour
    {
        protected List<int> mNormalAttackList = new List<int>();
        protected List<int> mActiveSkillList = new List<int>();
        protected List<int> mPassiveSkillList = new List<int>();



        protected List<int> mNormalAttackSlotIndex = new List<int>();
        protected Dictionary<int, int> mActiveSkillSlotIndex = new Dictionary<int, int>();


        private void Awake()
        {
            Init();
        }


        protected virtual void Init()
        {

        }

        /// <summary>
        /// Only IDs found in SkillLuaTable are kept, and existing entries block duplicates, so a
        /// second call adds nothing new. The passive list plays no part here.
        /// </summary>
        protected void GenSlotIndex()
        {
            for (int i = 0; i < mNormalAttackList.Count; ++i)
            {
                SkillLuaTable.ValDesc val = SkillLuaTable.Inst[(mNormalAttackList[i])];
                if (val != null && !mNormalAttackSlotIndex.Contains(mNormalAttackList[i]))
                {
                    mNormalAttackSlotIndex.Add(mNormalAttackList[i]);
                }
                else
                {
                }
            }

            for (int i = 0; i < mActiveSkillList.Count; ++i)
            {
                SkillLuaTable.ValDesc val = SkillLuaTable.Inst[(mActiveSkillList[i])];
                // When two active skills share a Slot, the one earlier in the list wins. For
                // example, if 10050 and 10051 had the same Slot, the map would keep 10050.
                if (val != null && !mActiveSkillSlotIndex.ContainsKey((int)((byte)val.Slot)))
                {
                    mActiveSkillSlotIndex.Add((int)((byte)val.Slot), mActiveSkillList[i]);
                }
            }
        }
    }
}
