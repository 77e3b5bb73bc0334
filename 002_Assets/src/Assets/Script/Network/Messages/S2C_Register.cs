/*
 * Defines the three screen-locking account requests: register with a user ID and password, log in
 * with the same pair, and log in through an SDK session with a user ID, session ID and pid. All
 * three report 100 as UnLockedID, which is also the MessageID of C2S_Register.
 */
using System;
using System.IO;
using Assets.Script.Tools;
namespace Assets.Script.Network.Messages
{
	//C2S_Register
	internal class C2S_Register : C2S_Msg_LockScreen<C2S_Register>
	{
		private string userID;
		private string psd;
		public C2S_Register() {}
		public override int MessageID
		{
			get {return 100;}
		}
		public override int UnLockedID
		{
			get { return 100; }
		}
		protected override void WriteFields(Stream stream)
		{
			// The user ID is written before the password; C2S_Login uses the same two-field layout
			// under ID 101.
			StreamUtils.Write(stream, userID);
			StreamUtils.Write(stream, psd);
		}
		protected override void Builder(params Object[] ps)
		{
			userID = ps[0] as string;
			psd = ps[1] as string;
		}
	}
	//C2S_Login
	internal class C2S_Login : C2S_Msg_LockScreen<C2S_Login>
	{
		/// <summary>
		/// These start as empty strings, but the as casts in Builder replace them with null when an
		/// argument is not a string.
		/// </summary>
		private string userID = string.Empty;
		private string psd = string.Empty;
		public C2S_Login() {}
		public override int MessageID
		{
			get { return 101;}
		}
		public override int UnLockedID
		{
			get { return 100; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, userID);
			StreamUtils.Write(stream, psd);
		}
		protected override void Builder(params Object[] ps)
		{
			userID = ps[0] as string;
			psd = ps[1] as string;
		}
	}
	//C2S_SDKLogin
	internal class C2S_LoginSDK : C2S_Msg_LockScreen<C2S_LoginSDK>
	{
		private string userID;
		private string sessionId;
		private int pid;
		public C2S_LoginSDK() {}
		public override int MessageID
		{
			get { return 102;}
		}
		public override int UnLockedID
		{
			get { return 100; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, userID);
			StreamUtils.Write(stream, sessionId);
			StreamUtils.Write(stream, pid);
		}
		protected override void Builder(params Object[] ps)
		{
			userID = ps[0] as string;
			sessionId = ps[1] as string;
			// pid must be a boxed int; any other type throws on unboxing.
			pid = (int)ps[2];
		}
	}
}
