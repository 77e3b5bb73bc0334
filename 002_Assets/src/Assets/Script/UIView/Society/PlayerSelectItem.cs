/*
 * Fills one friend row with name, level, fight value and a job icon looked up from the role table,
 * keeping the ID in 玩家ID; SetParam always returns true.
 */
using Assets.Script.Effects;
using UnityEngine;

using Assets.Script.Shared;

namespace Assets.Script.UIView.Society
{
    public class PlayerSelectItem : MonoBehaviour
    {
        public UILabel 玩家名;
        public UILabel 等级;
        public UILabel 战斗力;
        public UISprite 角色图标;
        public string  玩家ID = string.Empty;
        
        public bool SetParam(int index,string id,FriendInfo info)
        {
            玩家ID = id;

            玩家名.text = info.Name;
            等级.text   = info.Lv.ToString();
            战斗力.text = info.FightVal.ToString();
            角色图标.spriteName = Assets.Script.LuaSupport.LuaDataTable.RoleLuaTable.GetJobImage(info.Job);
            return true;
        }
    }
}
