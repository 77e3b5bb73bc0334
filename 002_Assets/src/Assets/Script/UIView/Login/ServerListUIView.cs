/*
 * Builds the server-selection screen and connects to the chosen game server. A scrolling table
 * lists every entry of the shared server list, a fixed set of history slots shows recent servers,
 * and one display item mirrors the current choice. InitView subscribes OnItemOpt before
 * UpdateServerList adds rows, so each row passes through OnItemOpt: it binds the server data,
 * preselects the shared Selected entry and records the row in mServerList. The two toggle handlers
 * write the clicked server into the shared singleton's Selected and switch on the matching toggle
 * in the other list, keeping the table and the history in step. Fade-in waits until both
 * background textures are shown, and textures are cached in
 * LoadingSceneUIView.LoginUsedTextureList for reuse. OnEnterGame checks the selection, connects
 * over TCP and requests the character list.
 */
using System.Collections.Generic;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Scrolling;
using UnityEngine;
using ServerState = Assets.Script.Text.服务器状态;

namespace Assets.Script.UIView.Login
{
    public class ServerListUIView : UISingleViewFadePanel<ServerListUIView>
    {
        public string 背景图文件名 = "LoginBackground.jpg";
        public string 选服底板文件名 = "SelectServerBG.png";

        public ScrollTableView 列表;
        public ServerInfoItemView[] 历史列表;
        public ServerInfoItemView 当前选择;
        public UIWidget 背景图;
        public UIWidget 选服底板;
        public UIButton 进入按钮;

        /// <summary>
        /// Row views created for the table. They are added only through OnItemOpt and cleared at
        /// the start of UpdateServerList, and OnSelectHistory searches them to sync the table
        /// toggle.
        /// </summary>
        private List<ServerInfoItemView> mServerList = new List<ServerInfoItemView>();

        /// <summary>
        /// Setup stops with false if the base fails or 列表 is unassigned. OnItemOpt must be
        /// subscribed before UpdateServerList runs, otherwise the added rows would be neither bound
        /// nor recorded.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            if (null == 列表)
            {
                Debug.LogError("需要动态添加单元的滚动视图需要引用带有GridsViewPanel组件的对象！！！");
                return false;
            }

            // Stretches the background to the full NGUI viewport, truncating fractional sizes to
            // int.
            背景图.width = (int)NGUI2DRootPanel.UIViewPortSize.x;
            背景图.height = (int)NGUI2DRootPanel.UIViewPortSize.y;

            列表.OnItemOpt += OnItemOpt;

            SharedServerList m = SingletonT<SharedServerList>.Inst;
            if (m != null)
            {
                UpdateServerList();
                UpdateHistoryView();
                UpdateSelectView();
            }

            // A cached texture is applied at once. Otherwise the load runs asynchronously, and its
            // callback later enables the widget, which is what CheckCanFadeIn waits for.
            if (LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                OnImageBGLoaded(LoadingSceneUIView.LoginUsedTextureList[背景图文件名]);
            }
            else
            {
                UIResourceManager.LoadTexture(背景图文件名, OnImageBGLoaded);
            }

            if (LoadingSceneUIView.LoginUsedTextureList.ContainsKey(选服底板文件名))
            {
                OnSelBGImageLoaded(LoadingSceneUIView.LoginUsedTextureList[选服底板文件名]);
            }
            else
            {
                UIResourceManager.LoadTexture(选服底板文件名, OnSelBGImageLoaded);
            }

            return true;
        }

        /// <summary>
        /// Stores the texture in the shared cache under its file name only if that key is absent,
        /// so the first cached texture wins. It then shows the widget at full alpha, and returns
        /// false if the widget is missing.
        /// </summary>
        bool OnImageBGLoaded(Texture tex)
        {
            if (null == 背景图)
            {
                return false;
            }

            if (!LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                LoadingSceneUIView.LoginUsedTextureList.Add(背景图文件名, tex);
            }
            背景图.mainTexture = tex;
            背景图.alpha = 1f;
            背景图.enabled = true;

            return true;
        }

        /// <summary>
        /// Same steps as OnImageBGLoaded, applied to the 选服底板 widget and its file name.
        /// </summary>
        bool OnSelBGImageLoaded(Texture tex)
        {
            if (null == 选服底板)
            {
                return false;
            }

            if (!LoadingSceneUIView.LoginUsedTextureList.ContainsKey(选服底板文件名))
            {
                LoadingSceneUIView.LoginUsedTextureList.Add(选服底板文件名, tex);
            }
            选服底板.mainTexture = tex;
            选服底板.alpha = 1f;
            选服底板.enabled = true;

            return true;
        }

        /// <summary>
        /// Fade-in is held while either widget is disabled, and the two load callbacks are what
        /// enable them.
        /// </summary>
        protected override bool CheckCanFadeIn()
        {
            if (!背景图.enabled || !选服底板.enabled)
            {
                return false;
            }

            return base.CheckCanFadeIn();
        }

        /// <summary>
        /// Rebuilds the table from scratch by clearing both the row record and the table before
        /// re-adding. The shared list is copied so the loop works on a snapshot. With zero or one
        /// server the container anchors Right, with two or more Center; for example, 1 server gives
        /// Right and 3 give Center.
        /// </summary>
        void UpdateServerList()
        {
            mServerList.Clear();
            列表.ClearItem();
            SharedServerList m = SingletonT<SharedServerList>.Inst;
            if (m == null)
            {
                return;
            }

            List<GameServerInfo> list = new List<GameServerInfo>();
            list.AddRange(m.ServerList.ToArray());

            if (list.Count <= 1)
            {
                列表.表格.容器锚点 = UIWidget.Pivot.Right;
            }
            else
            {
                列表.表格.容器锚点 = UIWidget.Pivot.Center;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Each AddItem reaches OnItemOpt with this server info as its single extra
                // parameter.
                列表.AddItem(list[i]);
            }
        }

        /// <summary>
        /// Fills history slots in order from m.Historys. With 4 slots and 2 history entries, slots
        /// 0 and 1 are shown and bound, and slots 2 and 3 are hidden. A slot holding the shared
        /// Selected server is marked with Selected().
        /// </summary>
        void UpdateHistoryView()
        {
            SharedServerList m = SingletonT<SharedServerList>.Inst;
            if (m == null)
            {
                return;
            }

            if (null != 历史列表)
            {
                for (int i = 0; i < 历史列表.Length; i++)
                {
                    if (i < m.Historys.Length)
                    {
                        历史列表[i].gameObject.SetActive(true);
                        历史列表[i].SetData(m.Historys[i]);
                        if (m.Selected == m.Historys[i])
                        {
                            历史列表[i].Selected();
                        }
                    }
                    else
                    {
                        历史列表[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the display only when both the widget and a selection exist. With no selection,
        /// the display keeps its previous data.
        /// </summary>
        void UpdateSelectView()
        {
            SharedServerList m = SingletonT<SharedServerList>.Inst;
            if (m == null)
            {
                return;
            }

            if (null != 当前选择 && null != m.Selected)
            {
                当前选择.SetData(m.Selected);
            }
        }

        /// <summary>
        /// Only add and insert are handled. The row must carry exactly one extra parameter, the
        /// GameServerInfo given to AddItem, and a ServerInfoItemView component; otherwise it is
        /// left unbound and unrecorded.
        /// </summary>
        void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (ps.Length != 1)
                        {
                            return;
                        }

                        SharedServerList m = SingletonT<SharedServerList>.Inst;
                        ServerInfoItemView aa = item.GetComponent<ServerInfoItemView>();
                        if (null == aa)
                        {
                            return;
                        }

                        GameServerInfo gsi = ps[0] as GameServerInfo;
                        aa.SetData(gsi);
                        // A row matching the shared selection gets its toggle switched on, so the
                        // preselection is visible when the list opens.
                        if (m.Selected == gsi)
                        {
                            UIToggle tt = aa.GetComponent<UIToggle>();
                            tt.value = true;
                        }
                        mServerList.Add(aa);
                        break;
                    }
            }
        }

        /// <summary>
        /// Toggle callback for table rows, which finds its sender through UIToggle.current.
        /// Switching off only deselects the item visually and leaves the shared Selected unchanged.
        /// Switching on stores the server as the shared selection and refreshes the display. It
        /// then switches on the first history slot showing the same server, if there is one.
        /// </summary>
        public void OnSelectServer()
        {
            ServerInfoItemView item = UIToggle.current.GetComponent<ServerInfoItemView>();
            if (!UIToggle.current.value)
            {
                item.DeSelect();
                return;
            }

            item.Selected();

            SharedServerList m = SingletonT<SharedServerList>.Inst;
            m.Selected = item.ServerInfo;
            UpdateSelectView();

            for (int i = 0; i < 历史列表.Length; i++)
            {
                if (item.ServerInfo == 历史列表[i].ServerInfo)
                {
                    UIToggle tt = 历史列表[i].GetComponent<UIToggle>();
                    tt.value = true;
                    break;
                }
            }

            if (item.State == ServerState.Correct)
            {
                进入按钮.isEnabled = false;
            }
            else
            {
                进入按钮.isEnabled = true;
            }
        }

        /// <summary>
        /// Mirror of OnSelectServer for history slots. It syncs by switching on the matching table
        /// row in mServerList, so only rows that went through OnItemOpt can be matched.
        /// </summary>
        public void OnSelectHistory()
        {
            ServerInfoItemView item = UIToggle.current.GetComponent<ServerInfoItemView>();
            if (!UIToggle.current.value)
            {
                item.DeSelect();
                return;
            }

            item.Selected();

            SharedServerList m = SingletonT<SharedServerList>.Inst;
            m.Selected = item.ServerInfo;
            UpdateSelectView();

            for (int i = 0; i < mServerList.Count; i++)
            {
                if (item.ServerInfo == mServerList[i].ServerInfo)
                {
                    UIToggle tt = mServerList[i].GetComponent<UIToggle>();
                    tt.value = true;
                    break;
                }
            }

            if (item.State == ServerState.Correct)
            {
                进入按钮.isEnabled = false;
            }
            else
            {
                进入按钮.isEnabled = true;
            }
        }

        /// <summary>
        /// Checks run in order: the singleton exists, a server is selected, its Correct flag is
        /// set, then a TCP connection to its IP and port succeeds. Every failure after the first
        /// shows an error popup and stops. On success it sends a request for all characters using
        /// the shared login info.
        /// </summary>
        void OnEnterGame()
        {
            if (SingletonT<SharedServerList>.Inst == null)
            {
                return;
            }

            if (SingletonT<SharedServerList>.Inst.Selected == null)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.选择服务器后才能进游戏.ToString());
                return;
            }

            if (!SingletonT<SharedServerList>.Inst.Selected.Correct)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.选择的服务器正在维护.ToString());
                return;
            }

            if (!AutoSingleT<TcpIPNetwork>.Inst.ConnectGameServer(SingletonT<SharedServerList>.Inst.Selected.serverIp, SingletonT<SharedServerList>.Inst.Selected.serverPort))
            {
                // Writes the network's current Connected flag to the debug intro log before
                // showing the popup.
                AutoSingleT<IntroTextManager>.Inst.AddDebugIntro("[OnEnterGame]Connected = {0}", AutoSingleT<TcpIPNetwork>.Inst.Connected);
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.连接游戏服务器失败.ToString());
                return;
            }

            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GetCharaList>.Create(ChannelID.ChannelIDSelf, SingletonT<SharedLoginGameKeys>.Inst.LoginInfo, QueryCharaType.SHOW_ALL));
        }

        /// <summary>
        /// Returns the login model to its 登陆 state.
        /// </summary>
        void OnBackToLogin()
        {
            LoginLogicModel.Inst.ChangeState(LoginLogicModel.状态类型.登陆);
        }

        /// <summary>
        /// Only when the background is a UITexture does this destroy its material and then the
        /// component itself.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (背景图 is UITexture)
            {
                UITexture tex = 背景图 as UITexture;
                Object.Destroy(tex.material);
                Object.Destroy(tex);
            }
        }
    }
}
