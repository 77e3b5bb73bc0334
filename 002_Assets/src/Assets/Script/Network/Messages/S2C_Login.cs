/*
 * Holds plain data records for login: a server entry, a login ticket and a basic character
 * summary. The first two implement IEnumerable and Add, so C# collection-initializer syntax can
 * fill them, with each value going to the next field in a fixed order.
 */
using Assets.Script.Text;
using System.Collections;
using System.Collections.Generic;
namespace Assets.Script.Network.Messages
{
	public class GameServerInfo : IEnumerable
	{//S2C_ServerList
		public int serverId = -1;
		public string serverIp = string.Empty;
		public int serverPort = -1;
		public string serverName = string.Empty;
		public 服务器状态 serverState;
		/// <summary>
		/// Counts calls to Add and so decides which field the next value fills.
		/// </summary>
		private int mAddedIndex;

        public GameServerInfo()
		{
			serverId = 0;
			serverIp = string.Empty;
			serverPort = 0;
			serverName = string.Empty;
			// The constructor replaces the -1 field initializers with 0 and starts the state at
			// 维护.
			serverState = 服务器状态.维护;
			mAddedIndex = 0;
		}

        public bool Correct
        {
            get
            {
				// A freshly constructed instance fails this check because serverIp is empty.
				if (serverId == -1) return false;
				if (serverPort == -1) return false;
				if (serverState == 服务器状态.max) return false;
				if (string.IsNullOrEmpty(serverIp)) return false;
                return true;
            }
        }
        public void Add(object o)
        {
            // The order is id, IP, port, name, state. The state arrives as a boxed int and is cast
            // to the enum. A sixth or later value is ignored, though the counter still grows.
            if (0 == mAddedIndex)
                serverId = (int)o;
            else if (1 == mAddedIndex)
                serverIp = o as string;
            else if (2 == mAddedIndex)
                serverPort = (int)o;
            else if (3 == mAddedIndex)
                serverName = o as string;
            else if (4 == mAddedIndex)
                serverState = (服务器状态)(int)o;
            ++mAddedIndex;
        }
        public IEnumerator GetEnumerator()
        {
            return this as IEnumerator;
        }
    }

    public class CharaLoginInfo : IEnumerable
    {//S2C_Login
        internal string userID = string.Empty;
        internal string sysID = string.Empty;
        internal long time = 0;
        internal string sign = string.Empty;
        internal int serverID = 0;
        private int mAddedIndex;

        public string UserID { get { return userID; } set { userID = value; } }
        public string SystemKey { get { return sysID; } set { sysID = value; } }
        public long TStamp { get { return time; } set { time = value; } }
        public string SignKeys { get { return sign; } set { sign = value; } }
        public int ServerID { get { return serverID; } set { serverID = value; } }

        public CharaLoginInfo()
        {
            userID = string.Empty;
            sysID = string.Empty;
            time = 0;
            sign = string.Empty;
            serverID = 0;
            mAddedIndex = 0;
        }

        public void Add(object o)
        {
            // The order is userID, sysID, time, sign, serverID. time must be a boxed long, so an
            // int literal such as 0 throws InvalidCastException.
            if (0 == mAddedIndex)
                userID = o as string;
            else if (1 == mAddedIndex)
                sysID = o as string;
            else if (2 == mAddedIndex)
                time = (long)o;
            else if (3 == mAddedIndex)
                sign = o as string;
            else if (4 == mAddedIndex)
                serverID = (int)o;
            ++mAddedIndex;
        }

        public IEnumerator GetEnumerator()
        {
            return this as IEnumerator;
        }
    }
    public class CharaInfoBase
    {//S2C_CharInfoBase
        internal string actorID;
        internal int job;
        internal string name;
        internal int lv;
        internal int avatarID;
    }
}
