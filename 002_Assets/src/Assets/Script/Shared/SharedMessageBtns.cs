/*
 * Keeps three lists of pending invites for room, challenge and friend messages. Each list maps a
 * sender id to a name and a level. Entries are upserted by id and removed by name. A removal also
 * refreshes the matching message button on the main view when that view exists.
 */
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Shared
{
    public class SharedMessageBtns : AutoSingleT<SharedMessageBtns>
    {
        private Dictionary<string, TwoData<string, byte>> mInviteRoomMsgs = new Dictionary<string, TwoData<string, byte>>();
        private Dictionary<string, TwoData<string, byte>> mInvitePVPMsgs = new Dictionary<string, TwoData<string, byte>>();
        private Dictionary<string, TwoData<string, byte>> mInviteFirendMsgs = new Dictionary<string, TwoData<string, byte>>();

        /// <summary>
        /// Returns the live dictionary for the message stack type, or null for any type without a
        /// case.
        /// </summary>
        public Dictionary<string, TwoData<string, byte>> this[消息栈类型 t]
        {
            get
            {
                switch (t)
                {
                    case 消息栈类型.房间:
                        return mInviteRoomMsgs;
                    case 消息栈类型.挑战:
                        return mInvitePVPMsgs;
                    case 消息栈类型.好友:
                        return mInviteFirendMsgs;
                }
                return null;
            }
        }
        /// <summary>
        /// Upserts by id: an existing entry gets its name and level overwritten. The level is
        /// truncated to a byte, so 300 would be stored as 44.
        /// </summary>
        public void AddWithName(消息栈类型 t, string id, string name, int lv)
        {
            Dictionary<string, TwoData<string, byte>> data = null;
            switch(t)
            {
                case 消息栈类型.房间: data = mInviteRoomMsgs; break;
                case 消息栈类型.挑战: data = mInvitePVPMsgs; break;
                case 消息栈类型.好友: data = mInviteFirendMsgs; break;
            }
            if(data != null)
            {
                if(data.ContainsKey(id))
                {
                    data[id].First = name;
                    data[id].Second = (byte)lv;
                }
                else
                {
                    data.Add(id, new TwoData<string, byte>(name, (byte)lv));
                }
            }
        }
        /// <summary>
        /// Removes only the first entry whose stored name equals name; comparison is by string
        /// equality.
        /// </summary>
        public void RemoveByName(消息栈类型 t, string name)
        {
            Dictionary<string, TwoData<string, byte>> data = null;
            switch(t)
            {
                case 消息栈类型.房间: data = mInviteRoomMsgs; break;
                case 消息栈类型.挑战: data = mInvitePVPMsgs; break;
                case 消息栈类型.好友: data = mInviteFirendMsgs; break;
            }
            if(data != null)
            {
                foreach(string k in data.Keys)
                {
                    if(name == data[k].First)
                    {
                        // The main view is told the new count of this list along with its message
                        // stack widgets, so the button reflects the removal.
                        data.Remove(k);
                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            NoFightMainView.OnUpdateMessageBtn(t, data.Count,
                            UISingleViewFadePanel<NoFightMainView>.Inst.消息栈,
                            UISingleViewFadePanel<NoFightMainView>.Inst.消息栈模板);
                        }
                        // This break is required: the loop enumerates the dictionary that was just
                        // modified, and continuing would make the enumerator throw.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Empties all three lists without notifying the main view.
        /// </summary>
        public void Clear() { mInviteRoomMsgs.Clear(); mInvitePVPMsgs.Clear(); mInviteFirendMsgs.Clear(); }
    }
}
