/*
 * Decodes a mail list update. It reads a byte mode, then the shared mail info reads the list
 * according to that mode and returns an array of ids.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C 邮件列表
	/// </summary>
	internal class S2C_MailList : IS2C_Msg
	{
		public override int MessageID { get { return 2200; } }

		private byte mode;

		private int[] ids;

		public 邮件更新模式 Mode { get { return (邮件更新模式)mode; } }

		public int[] UpdateIDs { get { return ids; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			var info = new S2C_MailList();
			
			// The mode must be read first, because the Mode property casts it and ReadMailList
			// depends on it.
			buffer.Read(out info.mode);

			info.ids = AutoSingleT<SharedMailInfo>.Inst.ReadMailList(info.Mode, buffer);

			return info;
		}
	}
}
