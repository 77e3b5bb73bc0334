/*
 * Client request to change map. Builder takes the actor id and the target map id, and WriteFields
 * sends them in that order.
 */
using System.IO;


namespace	Assets.Script.Network.Messages
{
	/// <summary>
	/// 切换场景
	/// </summary>
	class C2S_ChangeScene : C2S_Msg_LockScreen<C2S_ChangeScene>
	{
		private string actorId;
		private int mapId;
		
        public C2S_ChangeScene()
        {
            
        }
		
		override public int MessageID
        {
			get { return (int)MessageType.C2SChangeScene; }
        }
		
		public override int UnLockedID { get { return (int)MessageType.C2SPlayerCoast; } }
    	protected override void WriteFields(Stream stream)
        {
			Script.Tools.StreamUtils.Write(stream, this.actorId);
			Script.Tools.StreamUtils.Write(stream, this.mapId);
        }
		
		protected override void Builder(params object[] ps)
		{
			// ps[0] becomes null if it is not a string, while ps[1] must be a boxed int or the
			// cast throws.
			this.actorId    = ps[0] as string;
			this.mapId    = (int)ps[1];
		}
	}
}
