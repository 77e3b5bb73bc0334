/*
 * Lets the shared friend info read the whole friend list from the stream; the returned message
 * carries no data of its own.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C 好友列表
	/// </summary>
	internal class S2C_FriendList : IS2C_Msg
	{
		public override int MessageID { get { return 700; } }

		public static IS2C_Msg Builder(Stream buffer)
		{		
			AutoSingleT<SharedFriendInfo>.Inst.ReadFirendList(buffer);
			return new S2C_FriendList();
		}
	}
}
