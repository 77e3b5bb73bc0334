/*
 * Fills one row of an invite list with a player's name, level and job. It also records the row's
 * UIToggle against the player's ID in a dictionary shared by all rows, so a selected toggle can be
 * mapped back to a player ID.
 */
using UnityEngine;
using Assets.Script.Objects.Characters;
using System.Collections.Generic;

namespace Assets.Script.Logic.ViewModels
{
    public class InviteToRoomPlayerViewModel : MonoBehaviour
    {
        public UILabel 玩家名;
        public UILabel 等级;
        public UILabel 战斗力;
        public UILabel 角色;
        public string 玩家ID = string.Empty;

        public static Dictionary<UIToggle, string> mToggleList = new Dictionary<UIToggle, string>();

        
        
        public bool SetData(Player p, int index)
        {
            if (p == null)
            {
                return false;
            }


            玩家ID = p.ActorID;
            
            玩家名.text = p.ActorName;
            等级.text = p.Lvl.ToString();
            战斗力.text = "9999";
            角色.text = p.JobName;

            UIToggle toggle = gameObject.GetComponent<UIToggle>();
            // A toggle already in the shared map takes the ID of the player the row now shows.
            if (null != toggle)
            {
                mToggleList[toggle] = 玩家ID;
            }

            return true;
        }
    }
}
