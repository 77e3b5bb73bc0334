/*
 * Drives a three-seat dungeon room screen with room info labels, a chat panel, per-seat player
 * entries and a rendered model preview for each occupied seat. InitView sizes the preview
 * textures, wires up chat and starts loading the shared background, and fade-in is held back until
 * OnImageLoaded has enabled all three backgrounds. Each refresh reads the shared room data, fills
 * the seat items and, through OnUpdateModelRenderer, starts, retargets or ends a render target per
 * slot; the target's ready and destroyed callbacks then fade the preview in or blank it. Button
 * handlers send room-change messages over TCP, closing sends a leave message, and DestroyImpl ends
 * the render targets and clears the room data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Template;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.CopyScene
{
    class CopySceneRoomView : UISingleViewFadePanel<CopySceneRoomView>
    {
        public string 展示背景文件 = "CharacterViewBg.jpg";
        public float 相机视口大小 = 1f;
        public float 视图缩放比例 = 1f;
        public Vector3 模型偏移 = Vector3.zero;
        public Vector3 模型缩放比例 = new Vector3(0.5f, 0.5f, 0.5f);
        public float 模型旋转角度 = 90;
        public float 预览视图淡入时间 = 1;

        public UILabel 房间编号;
        public UILabel 副本名称;
        public UILabel 房间密码;
        public UILabel 分配模式;
        public UILabel 怪物波数;

        public UIWidget 聊天面板;
        public UIAnchor 表情锚点;

        public UIButton 邀请按钮;
        public GameObject 开始按钮;
        public GameObject 准备按钮;
        public GameObject 取消准备按钮;
        public GameObject 退出按钮;

        public GameObject 队长分配底板;
        public GameObject 掷点分配底板;

        public bool RoomMasterIsMe { get { return mMyPos == 0; } }
        
        /// <summary>
        /// Seat index of the local player, or -1 until UpdateRoomData finds the local actor name
        /// among the room players; seat 0 is the room master, which both RoomMasterIsMe and the
        /// button layout rely on.
        /// </summary>
        int mMyPos = -1;

        public UITexture 模型1背景;
        public UITexture 模型2背景;
        public UITexture 模型3背景;
        public UITexture 模型1展示;
        public UITexture 模型2展示;
        public UITexture 模型3展示;
        public RenderTargetTexture 模型1渲染;
        public RenderTargetTexture 模型2渲染;
        public RenderTargetTexture 模型3渲染;

        /// <summary>
        /// Name of the player whose model each render slot currently shows, with empty meaning
        /// free; OnUpdateModelRenderer compares against it to decide whether the slot's render
        /// target can be kept or must be ended first.
        /// </summary>
        string mRenderSlot1Name = string.Empty;
        string mRenderSlot2Name = string.Empty;
        string mRenderSlot3Name = string.Empty;

        ChatViewPanel mChatPanel;

        protected override bool InitView()
        {
            if (!base.InitView()) { return false; }

            var aspect = SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera.aspect;

            模型1展示.enabled = true;
            模型2展示.enabled = true; 
            模型3展示.enabled = true;

            // Matches each preview's width to the UI camera aspect at its fixed height, for
            // example height 300 at aspect 1.777 gives (int)533.1 = 533.
            模型1展示.width = (int)(模型1展示.height * aspect);
            模型2展示.width = (int)(模型2展示.height * aspect); 
            模型3展示.width = (int)(模型3展示.height * aspect);

            mChatPanel = SharedUIViewData.AddChatPanel(聊天面板.gameObject);

            if (null != mChatPanel)
            {
                mChatPanel.transform.localPosition = Vector3.zero;

                // The chat panel is limited to the current channel and sized to its container
                // widget.
                mChatPanel.SetParams(聊天频道.当前,
                                     new Vector2(聊天面板.width, 聊天面板.height),
                                     new object[] { new List<频道筛选> { 频道筛选.当前 }, false });

                EventDelegate.Add(mChatPanel.表情按钮.onChange, new EventDelegate(OnPopEmoticonDialog));
                // This subscription is removed again in OnClose.
                AutoSingleT<SharedChatMessages>.Inst.OnChatOutput += mChatPanel.OnChatOutput;
            }

            // Loading completes through OnImageLoaded; until it enables the backgrounds,
            // CheckCanFadeIn keeps returning false and the view does not fade in.
            UIResourceManager.LoadTexture(展示背景文件, OnImageLoaded);

            邀请按钮.isEnabled = false;

            int instID = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData.InstID;
            int tcID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
            int jbID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);

            // The two instances named by these constants hide the distribution-mode row; only the
            // first of them shows the wave row, displaying WaveNum + 1, so a stored 0 shows as
            // "1".
            if (instID == tcID || instID == jbID)
            {
                分配模式.transform.parent.gameObject.SetActive(false);

                if (instID == tcID)
                {
                    怪物波数.transform.parent.gameObject.SetActive(true);
                    int w = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData.WaveNum;
                    怪物波数.text = (w + 1).ToString();
                }
                else
                {
                    怪物波数.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                怪物波数.transform.parent.gameObject.SetActive(false);
                分配模式.transform.parent.gameObject.SetActive(true);
            }

            return true;
        }

        /// <summary>
        /// Shares one loaded texture across all three backgrounds; if any background reference is
        /// missing it returns false and leaves them disabled, which blocks fade-in.
        /// </summary>
        bool OnImageLoaded(Texture tex)
        {
            if (null == 模型1背景
             || null == 模型2背景
             || null == 模型3背景)
            {
                return false;
            }

            模型1背景.mainTexture = tex;
            模型2背景.mainTexture = tex;
            模型3背景.mainTexture = tex;

            模型1背景.alpha =
            模型2背景.alpha =
            模型3背景.alpha = 1;

            模型1背景.enabled =
            模型2背景.enabled =
            模型3背景.enabled = true;
            
            return true;
        }

        protected override bool CheckCanFadeIn()
        {
            // Fade-in waits for all three backgrounds, which only OnImageLoaded enables.
            if (!模型1背景.enabled
             || !模型2背景.enabled
             || !模型3背景.enabled)
            {
                return false;
            }

            return base.CheckCanFadeIn();
        }

        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();

            // After drawing the room, if its mode differs from the last remembered mode and the
            // local player sits in seat 0, one request is sent to switch the room back to that
            // remembered mode.
            var data = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData;
            UpdateRoomData(data);

            if (data.Mode != SharedCopyScenesInfo.LastRoomAssignMode)
            {
                for (int i = 0; i < data.Players.Length; ++i)
                {
                    var player = data.Players[i];

                    if (player.mName == LocalPlayer.Inst.ActorName && player.mPos == 0)
                    {
                        AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长更新分配模式, SharedCopyScenesInfo.LastRoomAssignMode));
                        break;
                    }
                }
            }
        }

        public override bool OnRefushUI(params object[] ps)
        {
            var data = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData;

            // Redraws only when room data exists and is flagged UpdateOnly; otherwise it returns
            // false and changes nothing.
            if (null == data || false == data.UpdateOnly)
            {
                return false;
            }

            UpdateRoomData(data);
            return true;
        }
        
        bool UpdateRoomData(LocalPlayerCopySceneRoom roomData)
        {
            if (null == roomData) { return false; }

            var inst = InstanceLuaTable.Inst[roomData.InstID];
            if (null == inst) { return false; }

            // The mode is copied into the static 分配 so other code can read it.
            SharedCopyScenesInfo.分配 = roomData.Mode;

            房间编号.text = roomData.RoomIndex.ToString();
            副本名称.text = inst.HorName;
            副本名称.color = InstanceLuaTable.InstTypeColor(inst.InsType);
            分配模式.text = roomData.ModeStr;

            // Modes other than these two leave both distribution panels as they were.
            switch (roomData.Mode)
            {
                case Assets.Script.Text.分配模式.队长分配:
                    {
                        掷点分配底板.gameObject.SetActive(false);
                        队长分配底板.gameObject.SetActive(true);
                        break;
                    }
                case Assets.Script.Text.分配模式.掷点分配:
                    {
                        队长分配底板.gameObject.SetActive(false);
                        掷点分配底板.gameObject.SetActive(true);
                        break;
                    }
            }

            // The password row is hidden when the room has no password.
            if (string.IsNullOrEmpty(roomData.Password))
            {
                房间密码.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                房间密码.transform.parent.gameObject.SetActive(true);
                房间密码.text = roomData.Password;
            }

            // Exactly three seat items must exist among the children; otherwise it returns here,
            // after the labels are updated but before seats and buttons change.
            List<MultiRoomMansterItem> posList = new List<MultiRoomMansterItem>();
            posList.AddRange(GetComponentsInChildren<MultiRoomMansterItem>());
            if (posList.Count != 3) { return false; }

            bool ready = false;

            if (null != roomData.Players)
            {
                // This first pass sets mMyPos before any seat is filled, so every SetData call
                // below gets the local seat even when the local player comes later in the array.
                for (int i = 0; i < roomData.Players.Length; ++i)
                {
                    if (roomData.Players[i].mName == LocalPlayer.Inst.ActorName)
                    {
                        mMyPos = roomData.Players[i].mPos;
                    }
                }

                for (int i = 0; i < roomData.Players.Length; ++i)
                {
                    var player = roomData.Players[i];

                    if (player.mName == LocalPlayer.Inst.ActorName)
                    {
                        ready = player.Ready;
                        mMyPos = player.mPos;
                    }

                    // Each player fills the seat item whose 玩家UI序号 equals their seat; matched
                    // items are removed, so what remains in posList afterwards are the empty
                    // seats. Removing inside the loop is fine because it breaks right after.
                    for (int j = 0; j < posList.Count; ++j)
                    {
                        if (posList[j].玩家UI序号 == player.mPos)
                        {
                            posList[j].SetData(player, mMyPos);
                            OnUpdateModelRenderer(posList[j].玩家UI序号, player);
                            posList.Remove(posList[j]);
                            break;
                        }
                    }
                }
            }

            // Unmatched seats are cleared and their model slot is released.
            for (int i = 0; i < posList.Count; ++i)
            {
                posList[i].SetData(null, -1);
                OnUpdateModelRenderer(posList[i].玩家UI序号, null);
            }

            // The master sees invite and start; everyone else sees exit and one of ready or
            // cancel-ready, chosen by their own Ready flag.
            bool isRoomMaster = (mMyPos == 0);

            if (isRoomMaster)
            {
                准备按钮.transform.parent.gameObject.SetActive(false);
                退出按钮.SetActive(false);

                邀请按钮.gameObject.SetActive(true);
                开始按钮.SetActive(true);
            }
            else
            {
                邀请按钮.gameObject.SetActive(false);
                开始按钮.SetActive(false);
                准备按钮.transform.parent.gameObject.SetActive(true);
                退出按钮.SetActive(true);

                if (ready)
                {
                    准备按钮.SetActive(false);
                    取消准备按钮.SetActive(true);
                }
                else
                {
                    取消准备按钮.SetActive(false);
                    准备按钮.SetActive(true);
                }
            }

            return true;
        }

        /// <summary>
        /// Slots 0 to 2 map to the three preview, background and render-target fields plus the
        /// stored slot name; any other slot value leaves them all null.
        /// </summary>
        public void OnUpdateModelRenderer(int slot, CopySceneRoomPlayer player)
        {
            UITexture tex = null, bg = null;
            RenderTargetTexture rr = null;
            string sn = string.Empty;

            switch (slot)
            {
                case 0: tex = 模型1展示; bg = 模型1背景; rr = 模型1渲染; sn = mRenderSlot1Name; break;
                case 1: tex = 模型2展示; bg = 模型2背景; rr = 模型2渲染; sn = mRenderSlot2Name; break;
                case 2: tex = 模型3展示; bg = 模型3背景; rr = 模型3渲染; sn = mRenderSlot3Name; break;
            }

            // When the seat is empty, or it now holds a different player than the stored name, the
            // old target is ended and the name cleared; for a new player it then recurses, and
            // since the name is now empty the second call takes the else branch, rereading the
            // slot's fields. Example: slot 1 showed "A", now "B" arrives, so A's target is ended,
            // the name cleared, and the recursive call records "B".
            if (null == player
             || (false == string.IsNullOrEmpty(sn)
              && sn != player.mName))
            {
                if (null != rr)
                {
                    RenderTargetManager.EndTexture(rr);
                }

                switch (slot)
                {
                    case 0: mRenderSlot1Name = string.Empty; break;
                    case 1: mRenderSlot2Name = string.Empty; break;
                    case 2: mRenderSlot3Name = string.Empty; break;
                }
                
                if (null != player)
                {
                    OnUpdateModelRenderer(slot, player);
                }
            }
            else
            {
                switch (slot)
                {
                    case 0: mRenderSlot1Name = player.mName; break;
                    case 1: mRenderSlot2Name = player.mName; break;
                    case 2: mRenderSlot3Name = player.mName; break;
                }

                // The local player's weapons come from their own base info, while other players'
                // weapons come from the room data.
                var weaponArr = new TwoData<byte, double>[]{};

                if (player.mName == LocalPlayer.Inst.ActorName)
                {
                    weaponArr = LocalPlayer.Inst.BaseInfo.weaponBaseAttrs.ToArray();
                }
                else
                {
                    weaponArr = player.mWeaponAttrs.ToArray();
                }

                // An existing target is reused by changing its parameters; otherwise a new one is
                // begun, sized from the preview and background widgets, stored in the slot's field
                // and subscribed to ready and destroyed.
                if (null != rr)
                {
                    RenderTargetManager.TextureChangeParams(rr, player.mJob, (int)player.mLv,
                                                            相机视口大小, 模型旋转角度, weaponArr);
                }
                else
                {
                    rr = RenderTargetManager.BeginTexture(RTClientType.chara_view_model, player.mJob, (int)player.mLv,
                                                          相机视口大小, 视图缩放比例, 模型缩放比例, 模型旋转角度,
                                                          tex.width, tex.height, bg.width, bg.height, 模型偏移, weaponArr);

                    switch (slot)
                    {
                        case 0: 模型1渲染 = rr; break;
                        case 1: 模型2渲染 = rr; break;
                        case 2: 模型3渲染 = rr; break;
                    }

                    rr.OnReadyed += OnRenderTexReadyed;
                    rr.OnDestroyed += OnRenderTexDestroyed;
                }
            }
        }

        /// <summary>
        /// Finds the slot the finished target belongs to, shows its texture starting at alpha 0,
        /// and fades it in.
        /// </summary>
        void OnRenderTexReadyed(RenderTargetTexture sender, Texture rt)
        {
            UITexture tex = null;

            if (sender == 模型1渲染) { tex = 模型1展示; }
            else if (sender == 模型2渲染) { tex = 模型2展示; }
            else if (sender == 模型3渲染) { tex = 模型3展示; }

            if (null != tex)
            {
                tex.mainTexture = rt;
                tex.alpha = 0;

                StartCoroutine(DoRTFadeIn(tex));
            }
        }

        /// <summary>
        /// Clearing the slot's field here makes the next OnUpdateModelRenderer for that slot begin
        /// a new target instead of changing the dead one.
        /// </summary>
        void OnRenderTexDestroyed(RenderTargetTexture sender, Texture rt)
        {
            UITexture tex = null;

            if (sender == 模型1渲染) { tex = 模型1展示; 模型1渲染 = null; }
            else if (sender == 模型2渲染) { tex = 模型2展示; 模型2渲染 = null; }
            else if (sender == 模型3渲染) { tex = 模型3展示; 模型3渲染 = null; }

            tex.alpha = 0;
        }

        /// <summary>
        /// Alpha rises by deltaTime over the fade time each frame, so with a fade time of 1 at 60
        /// fps it takes about 60 frames. A fade time of 0 makes the step infinite, which ends the
        /// loop after one frame; the final assignment clamps alpha to 1.
        /// </summary>
        IEnumerator DoRTFadeIn(UITexture tex)
        {
            while (tex.alpha < 1)
            {
                yield return 0;
                tex.alpha += Time.deltaTime / 预览视图淡入时间;
            }

            tex.alpha = 1;
        }

        public void OnOpenDistributionView()
        {
            PopupDialogView.Popup(弹框类型.房间分配模式, 分配模式);
        }

        public void OnInvite()
        {
            PopupDialogView.Popup(弹框类型.邀请加入房间, OnInvitePlayers);
        }

        /// <summary>
        /// On confirm, ps[0] is read as an array of player IDs and one invite message is sent per
        /// ID; it returns true for every button.
        /// </summary>
        bool OnInvitePlayers(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                var playerIDs = ps[0] as string[];

                for (int i = 0; i < playerIDs.Length; ++i)
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_InviteJoinOursRoom>.Create(playerIDs[i]));
                }
            }

            return true;
        }

        public void OnStart()
        {
            var md = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData;

            // With fewer than three players, the master must confirm in a prompt before the start
            // message is sent; a full room starts at once.
            if (md.Players.Length < 3)
            {
                PopupDialogView.Popup(弹框类型.确认提示, (t, ps) =>
                {
                    if (t == 弹框按钮.确认)
                    {
                        AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长开始));
                    }

                    return true;
                },
                 SharedShowStrings.提示.ToString(), SharedShowStrings.房间人数未满.ToString() + "，"
                                                  + SharedShowStrings.是否确定开始.ToString() + "？");
            }
            else
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长开始));
            }
        }

        public void OnReady()
        {
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队员准备));
        }

        public void OnLeaveRoom()
        {
            // The guard stops a second close while the view is already fading out.
            if (mFadeOut) { return; }
            OnClose();
        }

        public void OnPopEmoticonDialog()
        {
            // The emoticon toggle's state decides whether to open the emoticon popup at 表情锚点 or
            // close an open one.
            if (mChatPanel.表情按钮.value)
            {
                PopupDialogView.Popup(弹框类型.聊天表情, 表情锚点);
            }
            else if (null != ChatEmoticonDialog.Inst)
            {
                ChatEmoticonDialog.Inst.OnClose();
            }
        }

        public void AddEmoticon(string emot)
        {
            mChatPanel.AddEmoticon(emot);
        }

        public void OnEmoticonViewClose()
        {
            mChatPanel.OnEmoticonViewClose();
        }

        public override void OnClose()
        {
            // Every close tells the server the player is leaving, then detaches the chat panel
            // from chat output before fading it out.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.离开));

            if (null != mChatPanel)
            {
                AutoSingleT<SharedChatMessages>.Inst.OnChatOutput -= mChatPanel.OnChatOutput;
                mChatPanel.FadeOut();
            }

            base.OnClose();
        }

        /// <summary>
        /// Ends whichever render targets still exist, releases the background texture if the
        /// resource manager is still alive, and clears the shared room data.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (null != 模型1渲染) { RenderTargetManager.EndTexture(模型1渲染); }
            if (null != 模型2渲染) { RenderTargetManager.EndTexture(模型2渲染); }
            if (null != 模型3渲染) { RenderTargetManager.EndTexture(模型3渲染); }

            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
                SingletonMBT<UIResourceManager>.Inst.RemoveTexture(展示背景文件);
            }
            
            AutoSingleT<SharedCopyScenesInfo>.Inst.ClearCopySceneRoom();
        }
    }
}
