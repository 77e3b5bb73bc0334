/*
 * Two singletons keep login-time state. One keeps a private copy of the character list handed to
 * its initializer. The other keeps the keys received at login along with an account and password
 * that can be set freely. LoginInfo combines those keys with the currently selected server into a
 * fresh request object each time it is read.
 */
using Assets.Script.Network.Messages;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    class SharedLoginCharaList : SingletonT<SharedLoginCharaList>
    {
        private CharaInfoBase[] mCharaList = null;

        public CharaInfoBase[] CharaList
        {
            get { return mCharaList; }
        }
        public CharaInfoBase this[int i]
        {
            get
            {
                // Any index outside the array returns null instead of throwing.
                return (i < 0 || i >= mCharaList.Length ? null : mCharaList[i]);
            }
        }

        protected override bool InitWithParams(params object[] ps)
        {
            // Only the first element is type-checked. The params array itself is then cast to
            // CharaInfoBase[], so the caller is expected to pass the character array as the params
            // argument.
            if (ps.Length < 1 || !(ps[0] is CharaInfoBase)) return false;
            CharaInfoBase[] cs = ps as CharaInfoBase[];
            // Clone makes a shallow copy of the array, so later changes to the caller's array do
            // not alter the stored list.
            mCharaList = (CharaInfoBase[])cs.Clone();
            return true;
        }
    }
    class SharedLoginGameKeys : SingletonT<SharedLoginGameKeys>
    {
        private string mSystemID;
        private long  mTimeStamp;
        private string mSignKeys;
        private string mAccount;
        private string mPassword;
        private string mUserID;

        public string UserID { get { return mUserID; } }
        public string SystemID { get { return mSystemID; } }
        public long TimeStamp { get { return mTimeStamp; } }
        public string SignKeys { get { return mSignKeys; } }
        public string Account { get { return mAccount; } set { mAccount = value; } }
        public string Password { get { return mPassword; } set { mPassword = value; } }
        /// <summary>
        /// Builds a new CharaLoginInfo on every read. It takes ServerID from
        /// SharedServerList.Inst.Selected, so a server must already be selected.
        /// </summary>
        public CharaLoginInfo LoginInfo
        {
            get 
            {
                return new CharaLoginInfo()
                {
                    UserID = UserID,
                    SystemKey = SystemID,
                    TStamp = TimeStamp,
                    SignKeys = SignKeys,
                    ServerID = SharedServerList.Inst.Selected.serverId
                };
            }
        }
        /// <summary>
        /// Needs exactly four parameters in the order system id (string), timestamp (long), sign
        /// keys (string), user id (string). Any other count or type leaves the fields untouched and
        /// returns false.
        /// </summary>
        protected override bool InitWithParams(params object[] ps)
        {
            if (ps.Length != 4 ||
                 !(ps[0] is string) ||
                 !(ps[1] is long) ||
                 !(ps[2] is string) ||
                 !(ps[3] is string)) return false;
            mSystemID = ps[0] as string;
            mTimeStamp = (long)ps[1];
            mSignKeys = ps[2] as string;
            mUserID = ps[3] as string;
            return true;
        }
    }
}
