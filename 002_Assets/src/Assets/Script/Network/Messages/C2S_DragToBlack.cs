/*
 * Encodes a request carrying a single actor id taken from ps[0]; a non-string argument is written
 * as null.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 拖到黑名单
	/// </summary>
	internal class C2S_DragToBlack : C2S_Msg_NoLock<C2S_DragToBlack>
	{
		public override int MessageID { get { return 705; } }

		private string actorId;


		protected override void WriteFields(Stream stream)
		{
			stream.Write(actorId);
		}

		protected override void Builder(params object[] ps)
		{
			actorId = ps[0] as string;
		}
	}
}
