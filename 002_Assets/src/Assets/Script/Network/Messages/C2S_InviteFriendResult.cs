/*
 * Encodes the reply to a friend invite as an int mode followed by an actor id.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 回复好友邀请
	/// </summary>
	internal class C2S_InviteFriendResult : C2S_Msg_NoLock<C2S_InviteFriendResult>
	{
		public override int MessageID { get { return 702; } }

		private int mode;

		private string actorId;

		protected override void WriteFields(Stream stream)
		{
			stream.Write(mode);
			stream.Write(actorId);
		}

		protected override void Builder(params object[] ps)
		{
			// ps[0] must be a boxed bool, or unboxing throws. true is sent as 0 and false as 1.
			mode = (bool)ps[0] ? 0 : 1;
			actorId = ps[1] as string;
		}
	}
}
