/*
 * Reads a byte count of incoming friend invites and pushes each invite onto the shared message
 * buttons under the friend type. Each invite carries an actor id, a name and a level.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S->C 添加好友结果
	/// </summary>
	internal class S2C_InviteFriend : IS2C_Msg
	{
		public override int MessageID { get { return 701; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			var num = (byte)0;
			var actorId = string.Empty;
			var name = string.Empty;
			var level = 0;
			buffer.Read(out num);
			// The count is a byte, so at most 255 invites are read. A count of zero adds nothing
			// but still returns a message.
			for (int i = 0; i < num; ++i)
			{
				buffer.Read(out actorId);
				buffer.Read(out name);
				buffer.Read(out level);
				AutoSingleT<SharedMessageBtns>.Inst.AddWithName(消息栈类型.好友, actorId, name, level);
			}
			return new S2C_InviteFriend();
		}
	}
}
