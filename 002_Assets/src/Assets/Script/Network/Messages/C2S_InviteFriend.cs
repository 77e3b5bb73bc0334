/*
 * Encodes a friend invite request as an actor id followed by a name.
 */
using System.IO;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 添加好友
	/// </summary>
	internal class C2S_InviteFriend : C2S_Msg_NoLock<C2S_InviteFriend>
	{
		public override int MessageID { get { return 701; } }

		private string actorId;

		private string name;

		protected override void WriteFields(Stream stream)
		{
			stream.Write(actorId);
			stream.Write(name);
		}

		protected override void Builder(params object[] ps)
		{
			// ps[0] is the actor id and ps[1] the name; a non-string argument becomes null through
			// the as cast.
			actorId = ps[0] as string;
			name = ps[1] as string;
		}
	}
}
