/*
 * Lets the user pick a mail recipient from SharedFriendInfo entries in a scroll table under two
 * tabs. It preselects the row that matches a given player and returns the chosen row's ID and name
 * through GetParams when the dialog confirms. SetParam takes an optional ID and name, OnChangePage
 * fills the list for the active tab, and OnItemOpt binds each created row and marks the
 * preselected one. OnSelect stores a newly toggled friend row and confirms.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Society;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class PlayerSelectDialog : PopupDialogView
    {
        public UIToggle 好友页签;
        public UIToggle 帮派页签;
        public Scrolling.ScrollTableView 列表;
        public GameObject 好友模板;
        public GameObject 帮派模板;

        /// <summary>
        /// The last chosen row; while it is null, GetParams falls back to the base values.
        /// </summary>
        private Assets.Script.UIView.Society.PlayerSelectItem mSelectFriendItem;
        /// <summary>
        /// Stays max until a tab is chosen; while it is max, OnItemOpt binds no rows and OnSelect
        /// ignores clicks.
        /// </summary>
        private 添加收件人页签 mPage = 添加收件人页签.max;
        private string mSelectPlayerID = string.Empty;

        protected override void SetParam(params object[] ps)
        {
            // ps[0] is the ID to preselect. ps[1], a name, is used only when that ID is null or
            // empty, and then the ID is looked up by that name.
            if (ps.Length >= 1)
            {
                mSelectPlayerID = ps[0] as string;
                if (ps.Length >= 2)
                {
                    string pname = ps[1] as string;
                    if (string.IsNullOrEmpty(mSelectPlayerID))
                    {
                        mSelectPlayerID = AutoSingleT<SharedFriendInfo>.Inst.FindFriendID(pname);
                    }
                }
            }
            // Subscribes to the list's row events, which OnItemOpt handles.
            列表.OnItemOpt += OnItemOpt;
        }

        protected override object[] GetParams(弹框按钮 t)
        {
            if (null != mSelectFriendItem)
            {
                // Returns the selected row's ID and its displayed name text as the confirm
                // parameters.
                return new object[] { mSelectFriendItem.玩家ID, mSelectFriendItem.玩家名.text };
            }
            return base.GetParams(t);
        }

        public void OnChangePage()
        {
            // Toggles report turning off as well as turning on, and only turning on switches the
            // tab.
            if (!UIToggle.current.value)
            {
                return;
            }
            if (UIToggle.current == 好友页签)
            {
                UpdateTabPlayers(添加收件人页签.我的好友);
            }
            else if (UIToggle.current == 帮派页签)
            {
                UpdateTabPlayers(添加收件人页签.帮派成员);
            }
        }

        private void UpdateTabPlayers(添加收件人页签 tab)
        {
            // Set before rows are cleared and added, because OnItemOpt reads mPage while each row
            // is created.
            mPage = tab;
            列表.ClearItem();
            switch (tab)
            {
                case 添加收件人页签.我的好友:
                    {
                        列表.单元模板 = 好友模板;
                        SharedFriendInfo friends = AutoSingleT<SharedFriendInfo>.Inst;
                        var lst = friends[好友类型.好友];
                        for (int i = 0; i < lst.Count; i++)
                        {
                            // Each row is keyed by its ID with its FriendInfo as payload, and
                            // OnItemOpt expects these two values back as ps.
                            列表.AddItem(lst[i].ID, lst[i]);
                        }
                    }
                    break;
                case 添加收件人页签.帮派成员:
                    {
                        列表.单元模板 = 帮派模板;
                        SharedFriendInfo friends = AutoSingleT<SharedFriendInfo>.Inst;
                        var lst = friends[好友类型.好友];
                        for (int i = 0; i < lst.Count; i++)
                        {
                            列表.AddItem(lst[i].ID, lst[i]);
                        }
                    }
                    break;
            }
        }

        private void OnItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
        {
            // Only add and insert are handled; other operations leave the row untouched.
            switch (opt)
            {
                case Scrolling.TableItemOpt.add:
                case Scrolling.TableItemOpt.insert:
                    switch (mPage)
                    {
                        case Assets.Script.Shared.添加收件人页签.我的好友:
                            if (ps.Length == 2)
                            {
                                string ID = ps[0] as string;
                                FriendInfo info = ps[1] as FriendInfo;
                                PlayerSelectItem pscell = item.GetComponent<PlayerSelectItem>();
                                pscell.SetParam(index, ID, info);

                                // Example: opened with an empty ID and a friend's name,
                                // FindFriendID resolves the ID, and the matching row is toggled on
                                // and remembered when it is created.
                                if (mSelectPlayerID == ID)
                                {
                                    UIToggle t = item.GetComponent<UIToggle>();
                                    t.value = true;
                                    mSelectFriendItem = pscell;
                                }
                            }
                            break;
                        case Assets.Script.Shared.添加收件人页签.帮派成员:
                            // Rows on this tab are bound but never preselected.
                            if (ps.Length == 2)
                            {
                                string ID = ps[0] as string;
                                FriendInfo info = ps[1] as FriendInfo;
                                PlayerSelectItem pscell = item.GetComponent<PlayerSelectItem>();
                                pscell.SetParam(index, ID, info);
                            }
                            break;
                    }
                    break;
            }
        }

        public void OnSelect()
        {
            switch (mPage)
            {
                case 添加收件人页签.我的好友:
                    // Only the friend tab reacts, and only when a toggle turns on.
                    if (!UIToggle.current.value)
                    {
                        return;
                    }
                    PlayerSelectItem pscell = UIToggle.current.GetComponent<PlayerSelectItem>();
                    // Clicking the row that is already chosen does not confirm again. A new row is
                    // stored first so GetParams returns it when OnConfirm runs.
                    if (mSelectFriendItem != pscell)
                    {
                        mSelectFriendItem = pscell;
                        OnConfirm();
                    }
                    break;
            }
        }
    }
}
