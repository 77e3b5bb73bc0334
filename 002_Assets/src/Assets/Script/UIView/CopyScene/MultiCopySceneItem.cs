/*
 * Shows one chapter tile in a multiplayer instance picker and reports selection to listeners.
 * SetData resolves the chapter's first instance from ClipList and shows how many runs remain today
 * and how many extra runs the VIP level can still buy. It stores the outcome in mCanEnter, mCanBuy
 * and mBuyPrices for the selection events and the public properties. When the tile's toggle turns
 * on, OnSelection raises OnSelected and OnSelecteGuide; for an unlocked chapter it first sends a
 * room-list request. Every lookup uses ClipList[0], so each chapter needs at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Popup;
namespace Assets.Script.UIView.CopyScene
{
    public class MultiCopySceneItem : MonoBehaviour
    {
        /// <summary>
        /// capID is the chapter ID and insID is the first instance in its ClipList; the guide
        /// variant leaves out the instance.
        /// </summary>
        public delegate void EventHandler(int capID, int insID, bool locked, bool canEnter, bool canBuy);
        public event EventHandler OnSelected;
        public delegate void GuideEventHandler(int capID, bool locked, bool canEnter, bool canBuy);
        public event GuideEventHandler OnSelecteGuide;
        public int 章节ID;
        public UISprite 插图;
        public UILabel 副本名称;
        public UILabel 可购买次数;
        public UILabel 可完成次数;
        public GameObject 蒙版;
    
        /// <summary>
        /// When SetData runs with locked true, these keep whatever an earlier call left, which
        /// starts as false, 0 and false.
        /// </summary>
        private bool mLocked = false;
        private int mBuyPrices = 0;
        private bool mCanEnter = false;
        private bool mCanBuy = false;
        public bool CanEnter { get { return mCanEnter; } }
        public bool CanBuy { get { return mCanBuy; } }
        public int BuyPrices { get { return mBuyPrices; } }
        private int mIndex = 0;
        public int Index { get { return mIndex; } }
        public bool SetData(int id, int index, bool locked, bool isElite)
        {
            // Index, ID and lock state are stored before the table lookups, so they stay set even
            // when SetData returns false.
            mIndex = index;
            章节ID = id;
            mLocked = locked;

            ChapterLuaTable.ValDesc chapData = ChapterLuaTable.Inst[id];
            if (chapData == null)
                return false;
            InstanceLuaTable.ValDesc insData = InstanceLuaTable.Inst[chapData.ClipList[0]];
            if (insData == null)
                return false;

            if (mLocked)
            {
                可购买次数.transform.parent.gameObject.SetActive(false);
                可完成次数.transform.parent.gameObject.SetActive(false);
                蒙版.SetActive(true);
            }
            else
            {
                可完成次数.transform.parent.gameObject.SetActive(true);
                byte vipLv = AutoSingleT<SharedVipInfo>.Inst.VipLv;
                蒙版.SetActive(false);
                // times is today's completed count and addTimes is the number of extra runs
                // already bought, which raises the cap. For example, DayMaxCount 2, addTimes 1 and
                // times 1 leave 2 runs.
                int times = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.GetTimes(chapData.ClipList[0]);
                int addTimes = 0;
                VIPLuaTable.ValDesc vipData = VIPLuaTable.Inst[vipLv];
                if (vipData != null)
                {
                    addTimes = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.GetABTimes(chapData.ClipList[0]);
                }
                int maxTimes = insData.DayMaxCount + addTimes;
                if (times >= maxTimes)
                {
                    可完成次数.text = "0";
                    可完成次数.color = Color.red;
                }
                else
                {
                    可完成次数.text = (maxTimes - times).ToString();
                    可完成次数.color = Color.white;
                }

                bool hasBuyPrice = false;
                if (vipData != null)
                {
                    可购买次数.transform.parent.gameObject.SetActive(true);
                    Dictionary<byte, short> dic = null;
                    if (isElite)
                        dic = vipData[VIP特权购买类型.精英副本];
                    else
                        dic = vipData[VIP特权购买类型.试炼副本];
                    if (dic != null)
                    {
                        // The dictionary maps a one-based purchase number to its price, so its
                        // Count is the number of buyable runs. For example, 3 entries with
                        // addTimes 1 show 2 remaining and set the price to dic[2], the cost of the
                        // second purchase; keys must run from 1 without gaps for this lookup.
                        if (addTimes >= dic.Count)
                        {
                            可购买次数.text = "0";
                            可购买次数.color = Color.red;
                            mBuyPrices = 0;
                            hasBuyPrice = false;
                        }
                        else
                        {
                            可购买次数.text = (dic.Count - addTimes).ToString();
                            可购买次数.color = Color.white;
                            mBuyPrices = dic[(byte)(addTimes + 1)];
                            hasBuyPrice = true;
                        }
                    }
                }
                else
                {
                    可购买次数.transform.parent.gameObject.SetActive(false);
                    mBuyPrices = 0;
                }

                // These branches reduce to mCanEnter = times < maxTimes and mCanBuy = hasBuyPrice,
                // so an exhausted chapter can be bought into but not entered directly.
                if (times >= maxTimes && !hasBuyPrice)
                {
                    mCanEnter = false;
                    mCanBuy = false;
                }
                else
                {
                    mCanEnter = true;
                    mCanBuy = true;
                    if (times >= maxTimes)
                        mCanEnter = false;
                    else if (!hasBuyPrice)
                        mCanBuy = false;
                }
            }
            副本名称.text = insData.HorName;

            // Image is read as "atlas/sprite". The swap happens only when there are exactly two
            // parts and the first names a UI图包类型 member; otherwise the existing sprite stays.
            string[] pics = insData.Image.Split("/".ToCharArray());
            if (pics.Length == 2 && System.Enum.IsDefined(typeof(UI图包类型), pics[0]))
            {
                UI图包类型 atlasType = (UI图包类型)System.Enum.Parse(typeof(UI图包类型), pics[0]);
                UISprite sprite = 插图;
                // A new sprite is created under the old one's parent at the same size and depth,
                // the field is repointed to it, and the old object is destroyed, so repeated calls
                // keep a single illustration.
                插图 = SharedUIViewData.AddUISprite(插图.transform.parent.gameObject, atlasType, pics[1], null, UIBasicSprite.Type.Sliced, sprite.width, sprite.height);
                插图.depth = sprite.depth;
                Destroy(sprite.gameObject);
            }

            return true;
        }

        private void OnViewClip()
        {
            ChapterLuaTable.ValDesc chapData = ChapterLuaTable.Inst[章节ID];
            if (chapData != null)
            {
                PopupDialogView.Popup(弹框类型.副本详情, new object[] { chapData.ClipList[0] });
            }
        }
        
        public void OnSelection()
        {
            // UIToggle.current is the toggle firing this callback. Its deselect event is ignored,
            // so listeners hear only about the newly chosen tile.
            if (!UIToggle.current.value) return;
            if (mLocked)
            {
                ChapterLuaTable.ValDesc chapData = ChapterLuaTable.Inst[章节ID];
                if (chapData == null) return;
                if (OnSelected != null)
                    OnSelected(章节ID, chapData.ClipList[0], true, mCanEnter, mCanBuy);
                if (OnSelecteGuide != null)
                    OnSelecteGuide(章节ID, true, mCanEnter, mCanBuy);
            }
            else
            {
                // RequestRoomList looks its argument up in ChapterLuaTable, so it is given 章节ID.
                RequestRoomList(章节ID);
            }
        }
        
        private void RequestRoomList(int insID)
        {
            ChapterLuaTable.ValDesc chapData = ChapterLuaTable.Inst[insID];
            if (chapData == null) return;

            // The request carries the chapter's first instance ID wrapped in C2S_Msg_LockScreen.
            // The events fire right after sending, without waiting for a reply.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_ViewCopySceneListInRoom>.Create(chapData.ClipList[0]));
            if (OnSelected != null)
                OnSelected(insID, chapData.ClipList[0], false, mCanEnter, mCanBuy);
            if (OnSelecteGuide != null)
                OnSelecteGuide(章节ID, false, mCanEnter, mCanBuy);
        }
    }
}
