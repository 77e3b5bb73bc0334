/*
 * Parses the authentication server's reply under ID 100: system ID, long timestamp, user ID and
 * sign, then a counted list of game servers, each with ID, IP, port, name and a state byte. Each
 * server's name and state are logged as they are read, and ToString renders the credentials
 * followed by every server.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace Assets.Script.Network.Messages
{
    //认证服务器的返回 
    public class S2C_LoginOrRegister: IS2C_Msg 
    {
        string sysId;
        long time;
        string userID,sign;
        GameServerInfo[] serverList;

        public S2C_LoginOrRegister()
        {
            
        }
       
        public override int MessageID
        {
            get { return 100; }
        }

        public string SystemID { get { return sysId; } }
        public long TimeStamp { get { return time; } }
        public string SignKeys{get { return sign; }}
        public string UserID { get { return userID; } }
        

        public override string ToString()
        {
            // A null list counts as zero, so ToString still works when no servers were sent.
            int count = this.serverList == null ? 0 : this.serverList.Length;
            string str = string.Format("sysId={0}\ttime={1}\nsign={2}\nsize={3}\tserverInfo : \n", this.sysId, this.time,this.sign,count);
            for (int i = 0; i < count; i++)
            {
                GameServerInfo info = serverList[i];
                // Appends each server's own ToString after the header text.
                str += info.ToString();
            }
            return str;
        }

        public GameServerInfo[] ServerList { get { return serverList; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_LoginOrRegister msg = new S2C_LoginOrRegister();
            StreamUtils.Read(buffer, out msg.sysId);
            StreamUtils.Read<long>(buffer, out msg.time);
            StreamUtils.Read(buffer, out msg.userID);
            StreamUtils.Read(buffer, out msg.sign);
            int size;
            // A count of zero or less leaves ServerList null instead of an empty array.
            size = StreamUtils.Read<int>(buffer, out size);
            if (size > 0)
            {
                msg.serverList = new GameServerInfo[size];
                for (int i = 0; i < size; ++i)
                {
                    GameServerInfo pior = new GameServerInfo();
                    StreamUtils.Read(buffer, out pior.serverId);
                    StreamUtils.Read(buffer, out pior.serverIp);
                    StreamUtils.Read(buffer, out pior.serverPort);
                    StreamUtils.Read(buffer, out pior.serverName);
                    // The state arrives as one byte and is cast straight to 服务器状态, so an unknown
                    // byte becomes an unnamed enum value.
                    byte state = 0;
                    StreamUtils.Read(buffer, out state);
                    // Logs one line per server through Unity's Debug.Log while parsing.
                    Debug.Log("服务器[" + pior.serverName + "]的状态=" + state);
                    pior.serverState = (服务器状态)state; 
                    msg.serverList[i] = pior;
                }

            }
            return msg;
        }
    }

}
