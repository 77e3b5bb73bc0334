/*
 * Decodes three activity updates by passing the stream to the SharedActivityInfo singleton. Only
 * the endless-wave message keeps a value of its own; the other two are empty markers once the
 * singleton has read their payload.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
namespace Assets.Script.Network.Messages
{
	// S2C_ActivityForeverWave
	internal class S2C_ActivityForeverWave : IS2C_Msg
	{
		/// <summary>
		/// Builder sets this from ReadForeverWaveInfo's return value; it stays 0 on an instance
		/// created directly.
		/// </summary>
		public int wave = 0;

		public S2C_ActivityForeverWave()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1017;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			return new S2C_ActivityForeverWave
			{
				wave = AutoSingleT<SharedActivityInfo>.Inst.ReadForeverWaveInfo(buffer)
			};
		}
	}

	// S2C_ActivityForeverAssigned
	internal class S2C_ActivityForeverAssigned : IS2C_Msg
	{
		public S2C_ActivityForeverAssigned()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1018;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			// Nothing is kept on the message; the decoded assignment lives in the singleton.
			AutoSingleT<SharedActivityInfo>.Inst.ReadForeverAssigned(buffer);
			return new S2C_ActivityForeverAssigned();
		}
	}

	// S2C_ActivityGoldGodAssigned
	internal class S2C_ActivityGoldGodAssigned : IS2C_Msg
	{
		public S2C_ActivityGoldGodAssigned()
		{
		}

		public override int MessageID
		{
			get
			{
				return 1019;
			}
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			AutoSingleT<SharedActivityInfo>.Inst.ReadGoldGodAssigned(buffer);
			return new S2C_ActivityGoldGodAssigned();
		}
	}
}
