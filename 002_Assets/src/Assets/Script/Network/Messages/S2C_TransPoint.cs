/*
 * Defines the stage-clear signal that shows a transfer point and the screen-locking request to
 * enter it; neither carries any fields.
 */
using System.IO;
using UnityEngine;
namespace Assets.Script.Network.Messages
{
	// S2C_TransPoint
	internal class S2C_StageClearShowTransPoint : IS2C_Msg
	{
		public S2C_StageClearShowTransPoint()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1010;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_StageClearShowTransPoint msg = new S2C_StageClearShowTransPoint();
			return msg;
		}
	}

	// C2S_TransPoint
	internal class C2S_EnterTransPoint : C2S_Msg_LockScreen<C2S_EnterTransPoint>
	{
		public C2S_EnterTransPoint()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1011;
			}
		}

		/// <summary>
		/// Reports 300 as UnLockedID, a value separate from its own MessageID 1011.
		/// </summary>
		public override int UnLockedID
		{
			get
			{
				return 300;
			}
		}
	}
}
