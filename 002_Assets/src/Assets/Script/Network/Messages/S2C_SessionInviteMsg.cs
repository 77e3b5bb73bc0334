/*
 * Handles room invitations between players: C2S_InviteJoinOursRoom sends an actor ID,
 * S2C_InviteJoinTheysRoom decodes an incoming invitation into read-only properties, and
 * C2S_ResponseJoinRoom sends the answer as an integer mode. The invitation and the invite request
 * share ID 1008 but travel in opposite directions.
 */
using System.IO;
using Assets.Script.Tools;
namespace Assets.Script.Network.Messages
{
	// S2C_SessionInviteMsg
	internal class C2S_InviteJoinOursRoom : C2S_Msg_NoLock<C2S_InviteJoinOursRoom>
	{
		private string actorId;

		public C2S_InviteJoinOursRoom()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1008;
			}
		}

		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, actorId);
		}

		protected override void Builder(params object[] ps)
		{
			// The as cast leaves actorId null when the first argument is not a string.
			actorId = (ps[0] as string);
		}
	}

	// S2C_SessionInviteMsg
	internal class S2C_InviteJoinTheysRoom : IS2C_Msg
	{
		private string name;

		private int insId;

		private int lv;

		public S2C_InviteJoinTheysRoom()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1008;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public int Lv
		{
			get
			{
				return lv;
			}
		}

		public int InstSceneID
		{
			get
			{
				return insId;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_InviteJoinTheysRoom msg = new S2C_InviteJoinTheysRoom();
			// Reads name, insId and lv; the payload must carry them in that order.
			StreamUtils.Read(buffer, out msg.name);
			StreamUtils.Read(buffer, out msg.insId);
			StreamUtils.Read(buffer, out msg.lv);
			return msg;
		}
	}

	// S2C_SessionInviteMsg
	internal class C2S_ResponseJoinRoom : C2S_Msg_NoLock<C2S_ResponseJoinRoom>
	{
		private int mode;

		public C2S_ResponseJoinRoom()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1009;
			}
		}

		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
		}

		protected override void Builder(params object[] ps)
		{
			// Maps the boolean the other way round: true is sent as 0 and false as 1. A non-bool
			// argument throws on the unbox.
			mode = ((!((bool)ps[0])) ? 1 : 0);
		}
	}
}
