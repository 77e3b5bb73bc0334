/*
 * Holds three tutorial messages: a request to set the guide step, a request reporting a
 * player-triggered event, and the server's guide step update. The step request and the step update
 * share id 602, and the event request uses 603.
 */
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C->S 请求更新步骤
	/// </summary> 
	internal class C2S_UpdateGuideStep : C2S_Msg_NoLock<C2S_UpdateGuideStep>
	{
		private int step = 0;

		public override int MessageID { get { return 602; } }

		protected override void WriteFields(Stream stream)
		{
			stream.Write(step);
		}

		protected override void Builder(params object[] ps)
		{
			// ps[0] must be a boxed int, or unboxing throws.
			step = (int)ps[0];
		}
	}

	/// <summary>
	/// C->S 玩家触发事件
	/// </summary>
	internal class C2S_TackEvent : C2S_Msg_NoLock<C2S_TackEvent>
	{
		/// <summary>
		/// Written before param, in declaration order.
		/// </summary>
		private int mode;
		private int param;

		public override int MessageID { get { return 603; } }

		protected override void WriteFields(Stream stream)
		{
			stream.Write(mode);
			stream.Write(param);
		}

		protected override void Builder(params object[] ps)
		{
			// Both arguments must be boxed ints, e.g. Builder(2, 7) writes 2 and then 7.
			mode = (int)ps[0];
			param = (int)ps[1];
		}
	}

	/// <summary>
	/// S->C 更新新手步骤
	/// </summary> 
	internal class S2C_UpdateGuideStep : IS2C_Msg
	{
		/// <summary>
		/// A public field filled directly by Read, holding the step the server sent.
		/// </summary>
		public int step;
		public override int MessageID { get { return 602; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_UpdateGuideStep rtnReceipt = new S2C_UpdateGuideStep();
			buffer.Read(out rtnReceipt.step);
			return rtnReceipt;
		}
	}

	
}
