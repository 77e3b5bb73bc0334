/*
 * Keeps the most recently received page of a ranking list, decoded from a network stream, and
 * exposes it through PageIndex and RankList. ReadRankingInfo replaces both the page and the
 * entries on each call. ClearRanking empties only the entries and leaves the page index unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    public class SharedRankingInfo : AutoSingleT<SharedRankingInfo>
    {
        /// <summary>
        /// 最后一次读取排行榜的页码
        /// </summary>
        private int mLastPageIndex = 0;

        /// <summary>
        /// 最后一次读取的排行榜
        /// </summary>
        private Dictionary<int, RankPlayerInfo> mLastRankList = new Dictionary<int, RankPlayerInfo>();

        /// <summary>
        /// 排行榜页码
        /// </summary>
        public int PageIndex
        {
            get { return mLastPageIndex; }
        }

        /// <summary>
        /// 排行榜列表
        /// </summary>
        public Dictionary<int, RankPlayerInfo> RankList
        {
            get { return mLastRankList; }
        }

        /// <summary>
        /// 读取排行榜数据
        /// </summary>
        /// <param name="t">排行榜分类</param>
        /// <param name="page">页码</param>
        /// <param name="s">数据</param>
        public void ReadRankingInfo(Assets.Script.Text.排行榜分类 t, int page, System.IO.Stream s)
        {
            // The page is stored zero-based, so a page argument of 3 is kept as 2.
            mLastPageIndex = page - 1;
            mLastRankList.Clear();

            // Stream layout is an entry count, then for each entry its rank position followed by
            // the player record. A count of zero or less leaves the list empty.
            int num = 0;
            StreamUtils.Read(s, out num);
            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    int pos = 0;
                    StreamUtils.Read(s, out pos);
                    RankPlayerInfo rankplayer = new RankPlayerInfo();
                    rankplayer.Read(s);
                    // Entries are keyed by position, so a position repeated within one read makes
                    // Dictionary.Add throw and stops the read part-way.
                    mLastRankList.Add(pos, rankplayer);
                }
            }
        }

        /// <summary>
        /// 清除当前显示的排行榜数据
        /// </summary>
        public void ClearRanking()
        {
            mLastRankList.Clear();
        }
    }
}
