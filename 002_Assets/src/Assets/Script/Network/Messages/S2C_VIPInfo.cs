/*
 * Lets the shared VIP info read the whole payload; the returned message carries no data of its
 * own.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C VIP信息
	/// </summary>
	internal class S2C_VIPInfo : IS2C_Msg
	{
		public override int MessageID { get { return 1600; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			AutoSingleT<SharedVipInfo>.Inst.ReadVIPInfo(buffer);
			return new S2C_VIPInfo();
		}
	}
}
