/*
 * Decodes one friend update: the friend type and actor id, after which the shared friend info
 * reads the rest of the entry and updates it. The result exposes the friend's name and flags that
 * are set only when the online state has just changed.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C 更新好友信息
	/// </summary>
	internal class S2C_UpdateFriendInfo : IS2C_Msg
	{
		private bool justOnline;

		private bool justOffline;

		/// <summary>
		/// Stays at the enum's max value until Builder overwrites it.
		/// </summary>
		private 好友类型 type = 好友类型.max;

		private string actorID = string.Empty;

		private string name = string.Empty;

		public override int MessageID { get { return 704; } }

		public 好友类型 Type { get { return type; } }

		public string ID { get { return actorID; } }

		public string Name { get { return name; } }

		public bool JustOnline { get { return justOnline; } }

		public bool JustOffline { get { return justOffline; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			var info = new S2C_UpdateFriendInfo();
			var type = 0;
			buffer.Read(out type);
			info.type = (好友类型)type;
			buffer.Read(out info.actorID);
			// 更新
			var rtninfo = AutoSingleT<SharedFriendInfo>.Inst.UpdateFirendInfo(info.type,info.actorID, buffer);
			info.name = rtninfo.Name;
			
			// When the online state is unchanged, both flags stay false. A change from offline to
			// online sets JustOnline true and JustOffline false.
			if (rtninfo.OldOnline != rtninfo.Online)
			{
				info.justOnline = rtninfo.Online;
				info.justOffline = !rtninfo.Online;
			}
			return info;
		}
	}
}
