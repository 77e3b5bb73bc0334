/*
 * Fills one row of a multiplayer room list from a PlayerCopySceneRoom and forwards a join request
 * for that row. Either SetData overload must run before OnJoinRoom. SetData stores the room ID in
 * mRoomID and sets the active state of 房间锁图标, and OnJoinRoom reads both back instead of keeping
 * the room object. The second overload hides 分配模式 and shows the wave counter only for
 * 活动绑定功能类型.无尽挑战.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.UIView;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.CopyScene;
using UnityEngine;

namespace Assets.Script.Logic.ViewModels
{
    public class MultiCopySceneRoomItem : MonoBehaviour
    {
        public UILabel 房间序号;
        public UILabel 分配模式;
        public UILabel 无尽波数;
        public UISprite 房间锁图标;
        /// <summary>
        /// The per-seat arrays below are indexed in parallel by seat 0 to 2, so each needs at least
        /// three elements.
        /// </summary>
        public UIWidget[] 玩家底板;
        public GameObject[] 有人信息;
        public GameObject[] 无人信息;
        public UISprite[] 头像;
        public UISprite[] VIP;
        public UILabel[] 名字;
        public UILabel[] 等级;
        public UILabel[] 战斗力;


        /// <summary>
        /// Set by SetData and empty until then, so a join before any SetData would pass an empty
        /// ID.
        /// </summary>
        private string mRoomID = string.Empty;

        private void Start()
        {
        }

        /// <summary>
        /// 加段本房间信息
        /// </summary>
        public bool SetData(PlayerCopySceneRoom room, int index)
        {
            mRoomID = room.RoomID;
            房间序号.text = room.RoomIndex.ToString();
            分配模式.text = room.ModeStr;
            分配模式.gameObject.SetActive(true);
            房间锁图标.gameObject.SetActive(room.Locked);
            // Always walks three seats. Seats beyond room.Players.Length show their 无人信息 object,
            // and players past the third are never shown.
            for (int i = 0; i < 3; ++i)
            {
                if (i < room.Players.Length)
                {
                    无人信息[i].SetActive(false);
                    有人信息[i].SetActive(true);
                    CopySceneRoomPlayer info = room.Players[i];
                    头像[i].spriteName = RoleLuaTable.GetJobImage(info.mJob);
                    // A VIP level of zero or below hides the badge. Otherwise the sprite name
                    // comes from the level, and MakePixelPerfect resizes the widget to that
                    // sprite.
                    if (info.mVipLv <= 0)
                    {
                        VIP[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        VIP[i].gameObject.SetActive(true);
                        VIP[i].spriteName = SharedVipInfo.GetVipImageName(info.mVipLv);
                        VIP[i].MakePixelPerfect();
                    }
                    名字[i].text = info.mName.ToString();
                    等级[i].text = info.mLv.ToString();
                    战斗力[i].text = info.mFv.ToString();
                }
                else
                {
                    有人信息[i].SetActive(false);
                    无人信息[i].SetActive(true);
                }
            }
            // Returns true on every path that completes; a null room throws on the first line
            // instead.
            return true;
        }


        /// <summary>
        /// 加段本房间信息
        /// </summary>
        public bool SetData(PlayerCopySceneRoom room, int index, 活动绑定功能类型 t)
        {
            mRoomID = room.RoomID;
            房间序号.text = room.RoomIndex.ToString();
            分配模式.gameObject.SetActive(false);
            if (t == 活动绑定功能类型.无尽挑战)
            {
                // WaveNum is shown one-based: a WaveNum of 0 displays "1" and 4 displays "5". The
                // label's parent is toggled so the whole counter shows or hides together.
                无尽波数.text = (room.WaveNum + 1).ToString();
                无尽波数.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                无尽波数.transform.parent.gameObject.SetActive(false);
            }
            房间锁图标.gameObject.SetActive(room.Locked);
            for (int i = 0; i < 3; ++i)
            {
                if (i < room.Players.Length)
                {
                    无人信息[i].SetActive(false);
                    有人信息[i].SetActive(true);
                    CopySceneRoomPlayer info = room.Players[i];
                    头像[i].spriteName = RoleLuaTable.GetJobImage(info.mJob);
                    if (info.mVipLv <= 0)
                    {
                        VIP[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        VIP[i].gameObject.SetActive(true);
                        VIP[i].spriteName = SharedVipInfo.GetVipImageName(info.mVipLv);
                        VIP[i].MakePixelPerfect();
                    }
                    名字[i].text = info.mName.ToString();
                    等级[i].text = info.mLv.ToString();
                    战斗力[i].text = info.mFv.ToString();
                }
                else
                {
                    有人信息[i].SetActive(false);
                    无人信息[i].SetActive(true);
                }
            }
            return true;
        }
        /// <summary>
        /// 进入房间
        /// </summary>
        private void OnJoinRoom(GameObject obj)
        {
            if (null != UISingleViewFadePanel<MultiCopySceneView>.Inst)
            {
                // The lock flag is read from the icon's activeSelf, which mirrors room.Locked from
                // the last SetData. If both views exist, each receives the same call.
                UISingleViewFadePanel<MultiCopySceneView>.Inst.OnJoinRoom(房间锁图标.gameObject.activeSelf,mRoomID);
            }
            if (null != UISingleViewFadePanel<MultiActivityCopySceneView>.Inst)
            {
                UISingleViewFadePanel<MultiActivityCopySceneView>.Inst.OnJoinRoom(房间锁图标.gameObject.activeSelf, mRoomID);
            }
            
        }
    }
}
