/*
 * Encodes a task completion request as a single int mission id, taken from ps[0], which must be a
 * boxed int.
 */
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 完成任务
	/// </summary>
	internal class C2S_CompleateTask : C2S_Msg_NoLock<C2S_CompleateTask>
	{
		private int missionId;

		public override int MessageID { get { return 601; } }

		protected override void WriteFields(Stream stream)
		{
			stream.Write(missionId);
		}

		protected override void Builder(params object[] ps)
		{
			missionId = (int)ps[0];
		}
	}
}
