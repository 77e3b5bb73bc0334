/*
 * Shows the cost of levelling a passive skill: one passive point, plus the experience and copper
 * from the skill's row for lv. The button is enabled only when PlayerConsumeInfo covers all three.
 * Awake records the experience label's colour so it can be restored after a shortfall, so Awake
 * must run before UpdateInfo.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Skill
{
    /// <summary>
    /// 被动技能升级花费显示。
    /// </summary>
    public class PassiveSkillLevelUpView : MonoBehaviour
    {
        public UILabel 被动点数;
        public UILabel 技能经验;
        public UILabel 消耗铜钱;
        public UIButton 按钮;

        private Color mTextDefaultColor;

        public void Awake()
        {
            mTextDefaultColor = 技能经验.color;
        }

        public void UpdateInfo(PlayerConsumeInfo info, SkillLuaTable.ValDesc data, int lv)
        {
            bool isEnabled = true;
            // The point cost is always exactly one, so any PassiveSkillPt of 1 or more passes.
            被动点数.text = "1";
            if (info.PassiveSkillPt < 1)
            {
                被动点数.color = Color.red;
                isEnabled = false;
            }
            else
            {
                被动点数.color = mTextDefaultColor;
            }
            // The row is read at lv itself, unlike the active intensify view's lv - 1, so lv 0
            // reads entry 0.
            TwoData<int, int> c = data[lv];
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

            按钮.isEnabled = isEnabled;
        }
    }
}
