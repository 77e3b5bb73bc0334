/*
 * Encodes a friend move request as an int type followed by an actor id.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 移动列表
	/// </summary>
	internal class C2S_MoveFriend : C2S_Msg_NoLock<C2S_MoveFriend>
	{
		public override int MessageID { get { return 703; } }

		private int type;

		private string actorId;


		protected override void WriteFields(Stream stream)
		{
			stream.Write(type);
			stream.Write(actorId);
		}

		protected override void Builder(params object[] ps)
		{
			// ps[0] must be a boxed bool, or unboxing throws. true is sent as 0 and false as 1,
			// the same mapping as the invite reply.
			type = (bool)ps[0] ? 0 : 1;
			actorId = ps[1] as string;
		}
	}
}
