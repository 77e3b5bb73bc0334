/*
 * Fills one leaderboard row with rank, name and job icon. Three parameter labels and the
 * visibility of BUFF图标 depend on the board type. RankingView calls SetParams when its scroll table
 * adds a row, then reads Info and Index back when the row is selected.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.UIHlp;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Society
{
    public class RankPlayerItemTemplate : MonoBehaviour
    {
        public UILabel 排名;
        public UILabel 玩家名;
        public UISprite 角色图标;
        public UILabel 参数1;
        public UILabel 参数2;
        public UILabel 参数3;
        public UISprite BUFF图标;
        
        private RankPlayerInfo mInfo;
        /// <summary>
        /// -1 until SetParams runs; afterwards it is the row's position in the scroll table, which
        /// RankingView uses to restore the selection.
        /// </summary>
        private int mIndex = -1;
        public RankPlayerInfo Info
        {
            get { return mInfo; }
        }
        public int Index
        {
            get { return mIndex; }
        }

        public void SetParams(int index, 排行榜分类 t, int rank, RankPlayerInfo info)
        {
            mIndex = index;
            mInfo = info;
            
            排名.text = rank.ToString();
            玩家名.text = info.Name;
            角色图标.spriteName = RoleLuaTable.GetJobImage(info.Job);
            // Each case fills 参数1 to 参数3 to match the column headers RankingView sets for that
            // board; any other type leaves the three labels and the icon untouched.
            switch (t)
            {
                case 排行榜分类.战力:
                    参数1.text = info.Value.ToString();
                    参数2.text = info.Lv.ToString();
                    参数3.text = info.GuideName;
                    BUFF图标.gameObject.SetActive(false);
                    break;
                case 排行榜分类.等级:
                    参数1.text = info.Value.ToString();
                    参数2.text = info.FightValue.ToString();
                    参数3.text = info.GuideName;
                    BUFF图标.gameObject.SetActive(false);
                    break;
                case 排行榜分类.最近荣誉:
                    参数1.text = info.Value.ToString();
                    参数2.text = info.Lv.ToString();
                    参数3.text = info.GuideName;
                    BUFF图标.gameObject.SetActive(false);
                    break;
                case 排行榜分类.历史荣誉:
                    参数1.text = info.Value.ToString();
                    参数2.text = info.Lv.ToString();
                    参数3.text = info.GuideName;
                    // Only the 历史荣誉 board shows the BUFF icon.
                    BUFF图标.gameObject.SetActive(true);
                    break;
                case 排行榜分类.擂台胜场:
                    BUFF图标.gameObject.SetActive(false);
                    // The 擂台胜场 board puts the board value in the last column rather than the
                    // first.
                    参数1.text = info.FightValue.ToString();
                    参数2.text = info.Lv.ToString();
                    参数3.text = info.Value.ToString();
                    break;
            }
        }
    }
}
