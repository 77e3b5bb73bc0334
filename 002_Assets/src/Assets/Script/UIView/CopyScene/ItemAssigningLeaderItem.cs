/*
 * Displays one item in the leader-assigned loot list: its icon, plus one of three states. The
 * local player whose ActorID equals LeaderID sees an assign button, other players see a waiting
 * marker, and once the item is assigned everyone sees the owner's name. SetData reports whether
 * anything changed, and the assign button opens a player-choice popup.
 */
using UnityEngine;

namespace Assets.Script.UIView.CopyScene
{
    using Assets.Script.UIHlp;
    using Assets.Script.Tools;
    using Item;
    using Objects.Characters;
    using Shared;

    public class ItemAssigningLeaderItem : MonoBehaviour
    {
        public GameObject 物品图标;
        public GameObject 分配按钮;
        public GameObject 等待分配;
        public UILabel 玩家名字;

        /// <summary>
        /// Players list from the last SetData; the next call compares against it, and the choice
        /// popup receives it.
        /// </summary>
        AssignPlayer[] mPlayers = null;
        bool mAssigned = false;
        short mIndex = -1;

        public bool SetData(short itemIndex, ItemBaseData item, bool assigned, string ownerName, AssignPlayer[] players, int index, ScrollViewport scroll)
        {
            bool ret = false;

            // mIndex starts at -1, so the first call always reports a change.
            if (mIndex != itemIndex)
            {
                ret = true;
            }
            mIndex = itemIndex;

            // A change in nullness or length counts as changed. Otherwise slots are compared by
            // ActorID, and two null slots count as equal.
            if ((null == mPlayers) != (null == players)
                || (null != mPlayers && mPlayers.Length != players.Length))
            {
                ret = true;
            }

            if (false == ret
                && null != mPlayers)
            {
                for (int i = 0; i < mPlayers.Length; i++)
                {
                    if (null == mPlayers[i] && null == players[i])
                    {
                        continue;
                    }

                    if ((null == mPlayers[i] && null != players[i])
                     || (null != mPlayers[i] && null == players[i])
                     || mPlayers[i].ActorID != players[i].ActorID)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            mPlayers = players;

            var itemView = 物品图标.GetComponentInChildren<IconViewDynamicItem>();
            if (null == itemView)
            {
                itemView = SharedUIViewData.AddDynamicItemIcon(item, 物品图标);
                itemView.滚动容器 = scroll;
                itemView.SetData(BagType.max, item);

                ret = true;
            }

            if (mAssigned != assigned)
            {
                ret = true;
            }
            mAssigned = assigned;
            if (!mAssigned)
            {
                if (AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.LeaderID 
                    == LocalPlayer.Inst.ActorID)
                {
                    分配按钮.SetActive(true);
                    等待分配.SetActive(false);
                }
                else
                {
                    分配按钮.SetActive(false);
                    等待分配.SetActive(true);
                }

                玩家名字.gameObject.SetActive(false);
            }
            else
            {
                分配按钮.SetActive(false);
                等待分配.SetActive(false);

                玩家名字.gameObject.SetActive(true);
                玩家名字.text = ownerName;
            }

            return ret;
        }

        /// <summary>
        /// Opens the leader's player-choice popup for this row's ItemIndex with the stored players
        /// list.
        /// </summary>
        void OnAssignItem()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.队长分配选人, mIndex, mPlayers, null);
        }
    }
}
