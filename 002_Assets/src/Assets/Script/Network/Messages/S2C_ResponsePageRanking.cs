/*
 * Decodes a ranking page reply. It reads the ranking category, the player's own rank, the page and
 * the page count. The shared ranking info then reads that page's entries. The four header reads
 * must come first, because that call receives mode and page and continues from the current stream
 * position.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S->C 响应分页排行榜
	/// </summary>
	internal class S2C_ResponsePageRanking : IS2C_Msg
	{
		public override int MessageID { get { return 800; } }

		private 排行榜分类 mode;

		public 排行榜分类 Mode { get { return mode; } }

		private int mypos;

		public int MyRank { get { return mypos; } }
			
		private int page;

		public int Page { get { return page; } }

		private int maxPage;

		public int MaxPage { get { return maxPage; } }
		
		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_ResponsePageRanking info = new S2C_ResponsePageRanking();
			var modei = -1;
			buffer.Read(out modei);
			// The int is cast without any check, so an out-of-range value becomes a category with
			// no named member.
			info.mode = (排行榜分类)modei;
			buffer.Read(out info.mypos);
			buffer.Read(out info.page);
			buffer.Read(out info.maxPage);

			// The entries are stored in shared state keyed by mode and page; this message keeps
			// only the header.
			AutoSingleT<SharedRankingInfo>.Inst.ReadRankingInfo(info.mode,info.page, buffer);
			return info;
		}
	}
}
