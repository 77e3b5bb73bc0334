/*
 * Repeats the basic attack while the attack button is held. Pressing runs DoAutoAttack at once and
 * then every 0.25 seconds, and releasing cancels it and clears the 普攻 skill list read on press.
 * Each tick uses the second skill when the list has more than one, otherwise the first. The
 * button's cooldown timer starts only when the controller accepts the attack.
 */
using Assets.Script.Controllers;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class AttackBtnPressing : MonoBehaviour
    {
        public SkillBtnAction 普攻按钮;

        private bool mPressed;

        private PlayerSkillInfo[] mAttackSkills;

        void OnPress(bool isPressed)
        {
            mPressed = isPressed;
            if (mPressed)
            {
                mAttackSkills = AutoSingleT<SharedPlayerSkillList>.Inst[技能槽位.普攻];

                InvokeRepeating("DoAutoAttack", 0f, 0.25f);
            }
            else
            {
                mAttackSkills = null;

                CancelInvoke("DoAutoAttack");
            }
        }

        /// <summary>
        /// Does nothing while there is no local player controller, so holding the button then has
        /// no effect.
        /// </summary>
        void DoAutoAttack()
        {
            if (mPressed && mAttackSkills != null)
            {
                H2DLocalPlayerController ctrl = H2DLocalPlayerController.LocalPlayerController;
                if (null != ctrl)
                {
                    if (mAttackSkills.Length > 1)
                    {
                        if (ctrl.OnAttackBtnPressing(mAttackSkills[1].ID, mAttackSkills[1].Lv))
                        {
                            普攻按钮.StartCDTimer(技能槽位.普攻);
                        }
                    }
                    else
                    {
                        if (ctrl.OnAttackBtnPressing(mAttackSkills[0].ID, mAttackSkills[0].Lv))
                        {
                            普攻按钮.StartCDTimer(技能槽位.普攻);
                        }
                    }
                }
            }
        }
    }
}
