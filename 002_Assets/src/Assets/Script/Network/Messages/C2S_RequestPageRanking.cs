/*
 * Encodes a ranking page request as an int mode followed by an int page. It uses the screen-lock
 * base with unlock id 800, the same id as the reply.
 */
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 请求分页排行榜
	/// </summary>
	internal class C2S_RequestPageRanking : C2S_Msg_LockScreen<C2S_RequestPageRanking>
	{
		public override int MessageID { get { return 800; } }

		public override int UnLockedID { get { return 800; } }

		private int mode;

		private int page;


		protected override void WriteFields(Stream stream)
		{
			stream.Write(mode);
			stream.Write(page);
		}

		protected override void Builder(params object[] ps)
		{
			// Both arguments must be boxed ints, or unboxing throws.
			mode = (int)ps[0];
			page = (int)ps[1];
		}
	}
}
