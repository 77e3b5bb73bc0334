/*
 * Fills the skill lists for the local player's job and lets UI buttons look up the active skill
 * they trigger. Init runs from Awake, so LocalPlayer.Inst.Job must already be set when the
 * component wakes. Jobs 0, 1 and 2 each get four normal attacks, eight active skills and seven
 * passive skills, while any other job leaves every list empty. GenSlotIndex then builds the slot
 * map that GetSkillIDByBtnIndex reads.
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
    public class LoaclPlayerSkillData : CommonSkillData
    {
        protected override void Init()
        {
            if (LocalPlayer.Inst.Job == 0)
            {
                mNormalAttackList.AddRange(new int[] { 10010, 10020, 10030, 10040 });
                mActiveSkillList.AddRange(new int[] { 10050, 10051, 10052, 10060, 10061, 10070, 10071, 10080 });
                mPassiveSkillList.AddRange(new int[] { 10090, 10091, 10092, 10093, 10094, 10095, 10096 });
            }
            else if (LocalPlayer.Inst.Job == 1)
            {
                mNormalAttackList.AddRange(new int[] { 20010, 20020, 20030, 20040 });
                mActiveSkillList.AddRange(new int[] { 20050, 20051, 20060, 20061, 20062, 20070, 20071, 20080 });
                mPassiveSkillList.AddRange(new int[] { 20090, 20091, 20092, 20093, 20094, 20095, 20096 });
            }
            else if (LocalPlayer.Inst.Job == 2)
            {
                mNormalAttackList.AddRange(new int[] { 30010, 30020, 30030, 30040 });
                mActiveSkillList.AddRange(new int[] { 30050, 30051, 30060, 30061, 30062, 30070, 30071, 30080 });
                mPassiveSkillList.AddRange(new int[] { 30090, 30091, 30092, 30093, 30094, 30095, 30096 });
            }

            GenSlotIndex();
        }


        /// <summary>
        /// Buttons 1, 2 and 3 read the skills in slots Byte.加速, Byte.暴击 and Byte.划伤, and any other
        /// index returns -1. If the slot has no entry, for instance because the job matched none of
        /// the Init branches, the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public int GetSkillIDByBtnIndex(int index)
        {
            if ((int)index==1)
	        {
                return mActiveSkillSlotIndex[(int)Byte.加速];
	        }
            else if ((int)index==2)
            {
                return mActiveSkillSlotIndex[(int)Byte.暴击];
            }
            else if ((int)index==3)
            {
                return mActiveSkillSlotIndex[(int)Byte.划伤];
            }

            return -1;
        }
    }
}
