/*
 * A mail recipient row filled either from a name alone or from a friend's info.
 */
using UnityEngine;
using Assets.Script.Shared;

namespace Assets.Script.UIView.Society
{
    public class SendMailPlayerItemList : MonoBehaviour
    {
        public UILabel 玩家名字;
        public UILabel 等级;
        public UILabel 战斗力;
        public UILabel 角色;
        public string  玩家名ID = string.Empty;
        public string  玩家名 = string.Empty;


        /// <summary>
        /// Name-only form: level, fight value and job are unknown, so they show "??" placeholders,
        /// and 玩家名ID keeps its previous value.
        /// </summary>
        public bool SetParam(int index, string n)
        {
            玩家名 = n;

            玩家名字.text = n;
            等级.text     = "??";
            战斗力.text   = "??";
            角色.text     = "??";

            return true;
        }

        /// <summary>
        /// Friend form: stores both the ID and the name and fills every label from info.
        /// </summary>
        public bool SetParam(int index, string id, FriendInfo info)
        {
            玩家名ID = id;
            玩家名 = info.Name;

            玩家名字.text = info.Name;
            等级.text     = info.Lv.ToString();
            战斗力.text   = info.FightVal.ToString();
            角色.text     = info.Job.ToString();

            return true;
        }
    }
}
