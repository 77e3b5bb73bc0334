/*
 * Decodes the write-mail result as an int error code, where only 0 counts as success.
 */
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C 写邮件结果
	/// </summary>
	internal class S2C_WriteMailResult : IS2C_Msg
	{
		public override int MessageID { get { return 2202; } }

		private bool sucessed;

		public bool Sucessed { get { return sucessed; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_WriteMailResult info = new S2C_WriteMailResult();
			var rtnError = 1;
			buffer.Read(out rtnError);
			// Any non-zero code, for example 3, leaves Sucessed false.
			info.sucessed = (rtnError == 0);
			return info;
		}
	}
}
