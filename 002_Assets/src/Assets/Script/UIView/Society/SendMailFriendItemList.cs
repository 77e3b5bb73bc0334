/*
 * One friend row in a mail recipient picker. SetParam fills the labels, showing the job as its raw
 * text, and sets the toggle; OnSelect and OnInvSelect change the selection afterwards. In every
 * path 选中状态 and 取消状态 are opposite: with the toggle on, 选中状态 is hidden and 取消状态 shown, and the
 * reverse when off.
 */
using UnityEngine;
using Assets.Script.Shared;

namespace Assets.Script.UIView.Society
{
    public class SendMailFriendItemList : MonoBehaviour
    {
        public UILabel 玩家名;
        public UILabel 等级;
        public UILabel 战斗力;
        public UILabel 角色;
        public UIToggle 选中按钮;

        public GameObject 选中状态;
        public GameObject 取消状态;

        /// <summary>
        /// Set from the id passed to SetParam.
        /// </summary>
        public string 玩家ID = string.Empty;

        public bool SetParam(int index, string id, FriendInfo info, bool isSelect)
        {
            玩家ID = id;

            玩家名.text = info.Name;
            等级.text   = info.Lv.ToString();
            战斗力.text = info.FightVal.ToString();
            角色.text   = info.Job.ToString();

            if(isSelect)
            {
                选中按钮.value = true;
                选中状态.SetActive(false);
                取消状态.SetActive(true);
            }
            else
            {
                选中按钮.value = false;
                取消状态.SetActive(false);
                选中状态.SetActive(true);
            }
            return true;
        }

        public void OnSelect(bool sel)
        {
            if (sel)
            {
                选中按钮.value = true;
                选中状态.SetActive(false);
                取消状态.SetActive(true);
            }
            else
            {
                选中按钮.value = false;
                取消状态.SetActive(false);
                选中状态.SetActive(true);
            }
        }

        /// <summary>
        /// Flips the toggle, then shows the object pair that matches the new value.
        /// </summary>
        public void OnInvSelect()
        {
            选中按钮.value = !选中按钮.value;
            if (选中按钮.value)
            {
                选中状态.SetActive(false);
                取消状态.SetActive(true);
            }
            else
            {
                取消状态.SetActive(false);
                选中状态.SetActive(true);
            }
        }
    }
}
