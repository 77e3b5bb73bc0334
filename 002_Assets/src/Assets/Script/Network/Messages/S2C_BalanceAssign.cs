/*
 * Handles dividing rewards after a stage. The two incoming messages pass the stream to the
 * SharedCopyScenesAssetsInfo singleton, which keeps the decoded state, and then return empty
 * marker objects. The outgoing messages send a dice or leader choice by index, a revive request
 * and a purchase of extra copy-scene entries.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
namespace Assets.Script.Network.Messages
{
	// S2C_BalanceAssign
	internal class S2C_LeaderBalanceAssign : IS2C_Msg
	{
		public S2C_LeaderBalanceAssign()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1013;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			// ReadLeaderAssign consumes the whole payload before the marker is created, so
			// handlers get the result from the singleton, not from this message.
			AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.ReadLeaderAssign(buffer);
			return new S2C_LeaderBalanceAssign();
		}
	}

	// S2C_BalanceAssign
	internal class S2C_CastDictBalanceAssign : IS2C_Msg
	{
		public S2C_CastDictBalanceAssign()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1012;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.ReadCastDictAssign(buffer);
			return new S2C_CastDictBalanceAssign();
		}
	}

	// C2S_BalanceAssign
	internal class C2S_CastDiceAssigned : C2S_Msg_NoLock<C2S_CastDiceAssigned>
	{
		private short idx;

		private byte mode;

		public C2S_CastDiceAssigned()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1014;
			}
		}

		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, idx);
			StreamUtils.Write(stream, mode);
		}

		protected override void Builder(params object[] ps)
		{
			// ps[0] must be a boxed short; a boxed int throws InvalidCastException on unboxing.
			idx = (short)ps[0];
			// ps[1] is unboxed as int and then narrowed, so under the default unchecked context
			// 258 becomes 2.
			mode = (byte)((int)ps[1]);
		}
	}

	// C2S_BalanceAssign
	internal class C2S_LeaderAssigned : C2S_Msg_NoLock<C2S_LeaderAssigned>
	{
		private short idx;

		private string actorId;

		public C2S_LeaderAssigned()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1015;
			}
		}

		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, idx);
			StreamUtils.Write(stream, actorId);
		}

		protected override void Builder(params object[] ps)
		{
			// Follows the same boxed-short rule as the dice message; a non-string actor ID becomes
			// null.
			idx = (short)ps[0];
			actorId = (ps[1] as string);
		}
	}

	// C2S_BalanceAssign
	internal class C2S_Relife : C2S_Msg_LockScreen<C2S_Relife>
	{
		public C2S_Relife()
		{
		}

		public override int MessageID
		{
			get
			{
				return 322;
			}
		}

		public override int UnLockedID
		{
			get
			{
				return 312;
			}
		}
	}

	// C2S_BalanceAssign
	internal class C2S_BuyCopySceneTimes : C2S_Msg_NoLock<C2S_BuyCopySceneTimes>
	{
		private int insId;

		public C2S_BuyCopySceneTimes()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1016;
			}
		}

		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, insId);
		}

		protected override void Builder(params object[] ps)
		{
			// insId must be a boxed int.
			insId = (int)ps[0];
		}
	}
}
