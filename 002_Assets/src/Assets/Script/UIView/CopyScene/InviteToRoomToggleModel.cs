/*
 * Raises OnTabSelected with its toggle and tab when OnToggle is called for a tab other than the
 * static 选中页签, which all instances share and which is never set in this class.
 */
using UnityEngine;
using Assets.Script.Shared;

namespace Assets.Script.UIView.CopyScene
{
    public class InviteToRoomToggleModel : MonoBehaviour
    {
        public delegate void ToggleEvent(UIToggle sender, 邀请页签 tab);
        public event ToggleEvent OnTabSelected;

        public 邀请页签 页签 = 邀请页签.max;
        public static 邀请页签 选中页签 = 邀请页签.max;
        UIToggle mToggle;

        void Awake()
        {
            mToggle = GetComponent<UIToggle>();
        }

        public void OnToggle()
        {
            if (选中页签 == 页签) { return; }

            if (OnTabSelected != null)
            {
                OnTabSelected(mToggle, 页签);
            }
        }
    }
}
