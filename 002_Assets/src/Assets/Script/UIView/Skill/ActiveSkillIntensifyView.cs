/*
 * Shows the skill-experience and copper cost of strengthening or advancing an active skill, and
 * enables the confirm button only when the player's PlayerConsumeInfo covers both. Awake records
 * the experience label's starting colour so UpdateInfo can restore it after a shortfall has turned
 * a label red; Awake must therefore run before UpdateInfo. An advance reads the single shared cost
 * from SkillLuaTable.AdvNeedExpCoin, while a normal upgrade reads the per-level cost from the
 * skill's own row.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Script.UIView.Skill
{
    /// <summary>
    /// 强化技能的消耗显示组件。
    /// </summary>
    public class ActiveSkillIntensifyView : MonoBehaviour
    {

        public UILabel 技能经验;
        public UILabel 消耗铜钱;
        public UIButton 按钮;

        /// <summary>
        /// Colour of the experience label at Awake, used for both labels whenever a cost is
        /// affordable.
        /// </summary>
        private Color mTextDefaultColor;

        /// <summary>
        /// 初始化。
        /// </summary>
        public void Awake()
        {
            mTextDefaultColor = 技能经验.color;
        }

        /// <summary>
        /// 刷新界面信息。
        /// </summary>
        /// <param name="info">要消耗的经验铜钱信息。</param>
        /// <param name="data">技能强化经验铜钱表。</param>
        public void UpdateInfo(PlayerConsumeInfo info, SkillLuaTable.ValDesc data, bool isAdv, int lv)
        {
            // Starts true and is cleared by any shortfall, so the button works only if both costs
            // are met; e.g. exp 80 against a cost of 100 turns the exp label red and disables the
            // button even when copper suffices.
            bool isEnabled = true;
            if (isAdv)
            {
                TwoData<int, int> c = SkillLuaTable.AdvNeedExpCoin;
                技能经验.text = c.First.ToString();
                if (info.SkillExp < c.First)
                {
                    技能经验.color = Color.red;
                    isEnabled = false;
                }
                else
                {
                    技能经验.color = mTextDefaultColor;
                }

                消耗铜钱.text = c.Second.ToString();
                if (info.Money < c.Second)
                {
                    消耗铜钱.color = Color.red;
                    isEnabled = false;
                }
                else
                {
                    消耗铜钱.color = mTextDefaultColor;
                }
            }
            else
            {
                // The row is read at lv - 1, so a skill at lv 1 uses entry 0; lv must therefore be
                // at least 1.
                TwoData<int, int> c = data[lv - 1];
                技能经验.text = c.First.ToString();
                if (info.SkillExp < c.First)
                {
                    技能经验.color = Color.red;
                    isEnabled = false;
                }
                else
                {
                    技能经验.color = mTextDefaultColor;
                }

                消耗铜钱.text = c.Second.ToString();
                if (info.Money < c.Second)
                {
                    消耗铜钱.color = Color.red;
                    isEnabled = false;
                }
                else
                {
                    消耗铜钱.color = mTextDefaultColor;
                }
            }
            按钮.isEnabled = isEnabled;
        }
    }
}
