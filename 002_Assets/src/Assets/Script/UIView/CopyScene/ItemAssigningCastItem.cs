/*
 * Displays one item in the roll list: its icon, a cast button, and up to three labels with roll
 * results. The cast button is shown only while the item is unassigned and the local player is
 * listed as eligible. SetData and UpdateData report whether anything visible changed, and the
 * owning view uses that to decide when to recheck the result. The button raises OnCast with the
 * stored item index.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Assets.Script.UIView.CopyScene
{
    using Assets.Script.UIHlp;
    using Item;
    using Objects.Characters;
    using Shared;

    public class ItemAssigningCastItem : MonoBehaviour
    {
        public GameObject 物品图标;
        public UILabel 玩家1信息;
        public UILabel 玩家2信息;
        public UILabel 玩家3信息;
        public UIButton 关联按钮1;
        public UIButton 关联按钮2;

        /// <summary>
        /// Last point shown in each label; they start at 0, so a first reported point of 0 does not
        /// count as a change.
        /// </summary>
        byte mPoint1 = 0;
        byte mPoint2 = 0;
        byte mPoint3 = 0;
        /// <summary>
        /// -1 until the first SetData, so the first call always reports a change.
        /// </summary>
        short mIndex = -1;

        public delegate void SelEventHandler(int index);
        public event SelEventHandler OnCast;

        /// <summary>
        /// Returns true if the index, the icon, the button visibility or any roll label changed.
        /// canPs must not be null. Only the first three entries of vals are shown, slots past
        /// vals.Length are hidden, and a null vals leaves all labels as they were.
        /// </summary>
        public bool SetData(short itemIndex, ItemBaseData item, bool assigned, List<string> canPs, CastDictAssignItem.CastValue[] vals, int index, ScrollViewport scroll)
        {
            bool ret = false;

            if (mIndex != itemIndex)
            {
                ret = true;
            }
            mIndex = itemIndex;

            // The icon is created and filled on the first call only; later calls leave it as it
            // is.
            var itemView = 物品图标.GetComponentInChildren<IconViewDynamicItem>();
            if (null == itemView)
            {
                itemView = SharedUIViewData.AddDynamicItemIcon(item, 物品图标);
                itemView.滚动容器 = scroll;
                itemView.SetData(BagType.max, item);

                ret = true;
            }

            bool isCast = false;
            // The button shows only while the item is unassigned and the local ActorID appears in
            // canPs.
            if (assigned
                || !canPs.Contains(LocalPlayer.Inst.ActorID))
            {
                isCast = false;
            }
            else
            {
                isCast = true;
            }
            if (关联按钮1.gameObject.activeSelf != isCast)
            {
                ret = true;
            }
            关联按钮1.gameObject.SetActive(isCast);

            if (null != vals)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (i < vals.Length)
                    {
                        if (UpdateData(i, vals[i].Name, vals[i].Point))
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        if (0 == i)
                        {
                            if (玩家1信息.gameObject.activeSelf)
                            {
                                ret = true;
                            }
                            玩家1信息.gameObject.SetActive(false);
                        }
                        else if (1 == i)
                        {
                            if (玩家2信息.gameObject.activeSelf)
                            {
                                ret = true;
                            }
                            玩家2信息.gameObject.SetActive(false);
                        }
                        else if (2 == i)
                        {
                            if (玩家3信息.gameObject.activeSelf)
                            {
                                ret = true;
                            }
                            玩家3信息.gameObject.SetActive(false);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills the label for slot 0, 1 or 2 with "name point"; any other position changes nothing
        /// and returns false. The change check compares points only, so a different name with the
        /// same point returns false.
        /// </summary>
        public bool UpdateData(int pos, string name, byte point)
        {
            bool ret = false;

            UILabel lbl = null;
            if (0 == pos)
            {
                if (mPoint1 != point)
                {
                    ret = true;
                }
                mPoint1 = point;
                lbl = 玩家1信息;
            }
            else if (1 == pos)
            {
                if (mPoint2 != point)
                {
                    ret = true;
                }
                mPoint2 = point;
                lbl = 玩家2信息;
            }
            else if (2 == pos)
            {
                if (mPoint3 != point)
                {
                    ret = true;
                }
                mPoint3 = point;
                lbl = 玩家3信息;
            }

            if (null != lbl)
            {
                lbl.gameObject.SetActive(true);

                if (point >= 0)
                {
                    lbl.text = string.Format("{0} {1}", name, point);
                }
                else
                {
                    lbl.text = string.Format("{0} ???", name);
                }
            }

            return ret;
        }

        void OnCastItem()
        {
            if (null != OnCast)
            {
                OnCast(mIndex);
            }
        }

        /// <summary>
        /// Copies 关联按钮1's visual state to 关联按钮2 every frame, so both react together to hover and
        /// press.
        /// </summary>
        void Update()
        {
            if (UIButtonColor.State.Normal == 关联按钮1.state)
            {
                关联按钮2.SetState(UIButtonColor.State.Normal, false);
            }
            else if (UIButtonColor.State.Hover == 关联按钮1.state)
            {
                关联按钮2.SetState(UIButtonColor.State.Hover, false);
            }
            else if (UIButtonColor.State.Pressed == 关联按钮1.state)
            {
                关联按钮2.SetState(UIButtonColor.State.Pressed, false);
            }
            else if (UIButtonColor.State.Disabled == 关联按钮1.state)
            {
                关联按钮2.SetState(UIButtonColor.State.Disabled, false);
            }
        }
    }
}
