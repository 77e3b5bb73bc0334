/*
 * Shows the title and power labels for one seat in a dungeon room and hides them when the seat is
 * empty. Clear is called through virtual dispatch, so a subclass's Clear also runs when null data
 * arrives.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Logic.ViewModels
{
    public class MansterClipRoomViewModel : MonoBehaviour
    {
        public delegate void EventHandler(CopySceneRoom room);
        
        public UILabel 玩家标题;
        public UILabel 玩家战斗力;

        public int 玩家UI序号 = -1;

        public virtual bool SetData(CopySceneRoomPlayer data, int myPos)
        {
            if (data == null)
            {
                Clear();
                return true;
            }

            // Only the player at position 0 is displayed here; for any other position the method
            // returns false and changes nothing.
            if (data.mPos != 0)
            {
                return false;
            }

            玩家标题.gameObject.SetActive(true);
            玩家战斗力.gameObject.SetActive(true);

        

            // For a player at level 12, this gives mName, a line break, the 等级 text, a colon and
            // 12.
            玩家标题.text = string.Format("{0}\n{1}:{2}", data.mName, Text.SharedShowStrings.等级.ToString(), data.mLv);
            玩家战斗力.text = string.Format("{0}:{1}", Text.SharedShowStrings.战斗力.ToString(), data.mFv);
            return true;
        }

        protected virtual void Clear()
        {
            玩家标题.gameObject.SetActive(false);
            玩家战斗力.gameObject.SetActive(false);
        }
    }
}
