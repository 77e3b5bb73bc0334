/*
 * Holds the game server list given at initialisation, the chosen server, and up to five recently
 * used servers, and persists the last two through SharedUserConfig. InitWithParams fills the list
 * and then calls LoadServerInfos, which parses the "lastserver" and "servers" config strings back
 * into server entries; SaveServerInfos writes them out again. Config entries are matched against
 * the list by both id and name, and an entry not found there is still kept as a new object. The
 * list must be set before the indexer, GetServerByID or LoadServerInfos read it.
 */
using Assets.Script.Tools;
using System.Collections.Generic;
using Assets.Script.Network.Messages;
using Assets.Script.Text;

namespace Assets.Script.Shared
{
    class SharedServerList : SingletonT<SharedServerList>
    {
        /// <summary>
        /// 服务器列表
        /// </summary>
        private List<GameServerInfo> mServerList;
        /// <summary>
        /// 当前选择的服务器
        /// </summary>
        private GameServerInfo mSelected;

        /// <summary>
        /// 历史服务器
        /// </summary>
        private List<GameServerInfo> mHistorys = new List<GameServerInfo>();

        /// <summary>
        /// 历史服务器数量
        /// </summary>
        private int mMaxHistoryCount = 5;

        /// <summary>
        /// 服务器列表
        /// </summary>
        public List<GameServerInfo> ServerList
        {
            get { return mServerList; }
        }

        /// <summary>
        /// 当前选择的服务器
        /// </summary>
        public GameServerInfo Selected
        {
            get { return mSelected; }
            set { mSelected = value;  }
        }

        /// <summary>
        /// 按索引取得服务器信息
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public GameServerInfo this[int i]
        {
            // Out-of-range indexes, including 0 on an empty list, give null instead of throwing.
            get { return (i < 0 || i >= mServerList.Count) ? null : mServerList[i]; }
        }

        /// <summary>
        /// 历史服务器记录
        /// </summary>
        public GameServerInfo[] Historys
        {
            // ToArray returns a new array, so callers cannot change the stored history through it.
            get { return mHistorys.ToArray(); }
        }

        /// <summary>
        /// 按ID取得服务器信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public GameServerInfo GetServerByID(int id)
        {
            for (int i = 0; i < mServerList.Count; i++)
            {
                if (mServerList[i].serverId == id)
                {
                    return mServerList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// 清除服务器列表
        /// </summary>
        public void ClearList()
        {
            // This sets the list to null rather than emptying it. Members that read
            // mServerList.Count need a list set again before they are used.
            this.mServerList = null;
        }        

        /// <summary>
        /// 按ID和名字查找
        /// </summary>
        /// <param name="srvID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private GameServerInfo FindServerInfo(int srvID, string name)
        {
            GameServerInfo gsInfo = null;

            for (int i = 0; i < mServerList.Count; i++)
            {
                if (mServerList[i].serverId == srvID && mServerList[i].serverName == name)
                {
                    gsInfo = mServerList[i];
                    break;
                }
            }
            // A server saved in config but absent from the current list gets a new entry with its
            // id, its name and state max. That entry is not added to mServerList.
            if (gsInfo == null)
            {
                gsInfo = new GameServerInfo();
                gsInfo.serverId = srvID;
                gsInfo.serverName = name;
                gsInfo.serverState = 服务器状态.max;
            }

            return gsInfo;
        }

        /// <summary>
        /// 读取服务器信息
        /// </summary>
        public void LoadServerInfos()
        {
            mHistorys.Clear();
            mSelected = null;

            // The expected form is "id:name". A name containing ':' splits into more than two
            // parts, and the value is then ignored.
            string srvStr = AutoSingleT<SharedUserConfig>.Inst["lastserver"] as string;
            if (!string.IsNullOrEmpty(srvStr))
            {
                string[] ss = srvStr.Split(':');
                if (ss.Length == 2)
                {
                    int srvID = -1;
                    if (int.TryParse(ss[0], out srvID))
                    {
                        mSelected = FindServerInfo(srvID, ss[1]);
                    }
                }
            }

            // Falls back to the first listed server, or to null if the list is empty.
            if (mSelected == null)
            {
                mSelected = this[0];
            }

            string historyStr = AutoSingleT<SharedUserConfig>.Inst["servers"] as string;
            if (!string.IsNullOrEmpty(historyStr))
            {
                // History is stored as "id:name" pairs joined by '#', oldest first. Malformed
                // pairs and non-numeric ids are skipped, and only the last five survive the cap.
                string[] sss = historyStr.Split('#');
                for (int i = 0; i < sss.Length; i++)
                {
                    string[] ss = sss[i].Split(':');
                    if (ss.Length != 2)
                    {
                        continue;
                    }
                    int srvID = -1;
                    GameServerInfo gsInfo = null;
                    if (int.TryParse(ss[0], out srvID))
                    {
                        gsInfo = FindServerInfo(srvID, ss[1]);
                    }

                    if (gsInfo != null)
                    {
                        mHistorys.Add(gsInfo);
                        if (mHistorys.Count > mMaxHistoryCount)
                        {
                            mHistorys.RemoveAt(0);
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// 保存服务器信息
        /// </summary>
        public void SaveServerInfos()
        {
            if (Selected != null)
            {
                string selectStr = Selected.serverId.ToString() + ":" + Selected.serverName;
                AutoSingleT<SharedUserConfig>.Inst["lastserver"] = selectStr;

                // The selected server is appended to the history only when no entry has the same
                // id and name; the oldest entry drops past five. Example: with entries A to E,
                // saving F gives B to F.
                bool exist = false;
                for (int i = 0; i < mHistorys.Count; i++)
                {
                    if (mHistorys[i].serverId == Selected.serverId && mHistorys[i].serverName == Selected.serverName)
                    {
                        exist = true;
                        break;
                    }
                }
                if (!exist)
                {
                    mHistorys.Add(Selected);
                    if (mHistorys.Count > mMaxHistoryCount)
                    {
                        mHistorys.RemoveAt(0);
                    }
                }
                
            }

            // With an empty history, the stored "servers" value is left as it was.
            if (mHistorys.Count > 0)
            {
                string historyStr = string.Empty;
                for (int i = 0; i < mHistorys.Count; i++)
                {
                    if (i > 0)
                    {
                        historyStr += "#";
                    }
                    historyStr += mHistorys[i].serverId.ToString() + ":" + mHistorys[i].serverName;
                }
                AutoSingleT<SharedUserConfig>.Inst["servers"] = historyStr;
            }
        }

        /// <summary>
        /// 带参数初始化
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        protected override bool InitWithParams(params object[] ps)
        {
            // Accepts exactly one argument, which must be a GameServerInfo array. Anything else
            // returns false and leaves the list unchanged.
            if (ps.Length != 1 || !(ps[0] is GameServerInfo[]))
            {
                return false;
            }

            GameServerInfo[] gsis = ps[0] as GameServerInfo[];
            mServerList = new List<GameServerInfo>();
            mServerList.AddRange(gsis);
            LoadServerInfos();

            return true;
        }
    }
}
