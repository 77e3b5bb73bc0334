/*
 * Fills one row of the invite list: SetData stores the player ID, writes name, level and power as
 * text, picks the job's sprite name from RoleLuaTable, and always returns true.
 */
using UnityEngine;
using Assets.Script.UIView;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Logic.ViewModels
{
    public class InviteToRoomPlayerItem : MonoBehaviour
    {
        public UILabel 玩家名;
        public UILabel 等级;
        public UILabel 战斗力;
        public UISprite 角色;
        public UIToggle 按钮;

        public string 玩家ID = string.Empty;

        public bool SetData(int index, string name, int lv, int fv, 职业类型 job, string id)
        {
            玩家ID = id;

            玩家名.text = name;
            等级.text = lv.ToString();
            战斗力.text = fv.ToString();

            角色.spriteName = RoleLuaTable.GetJobImage(job);

            return true;
        }
    }
}
