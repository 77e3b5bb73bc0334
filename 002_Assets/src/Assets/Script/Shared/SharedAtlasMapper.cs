/*
 * Turns sprite names into integer keys for two atlases by using each name's position in a static
 * list. A preset table is loaded on first use, and any name not found is appended and gets the
 * next index. Keys for appended names depend on call order but stay fixed for the rest of the
 * process.
 */
using Assets.Script.Logic.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Shared
{
    public class SharedAtlasMapper
    {
        private static List<string> mItemIconAtlasMapper = new List<string>();

        public static int GenItemIconAtlasKey(string key)
        {
#region 初始化键名
            if (mItemIconAtlasMapper.Count <= 0)
            {
                mItemIconAtlasMapper.AddRange(new string[] { "shu_0", "shu_1", "shu_2", "shu_3", "shu_4",
                    "shu_5", "shu_6", "shu_7", "shu_8", "shu_9", "shu_+", "shu_/" });

                // Pads with empty entries up to index 20, so the next preset names start at index
                // 21: 12 names sit at 0 to 11, plus 9 padding entries.
                for (int i = mItemIconAtlasMapper.Count; i < 21; i++)
                {
                    mItemIconAtlasMapper.Add(string.Empty);
                }

                mItemIconAtlasMapper.AddRange(new string[] { "物品格子(80X80)", "item", "灰色品质边框", "白色品质边框", "绿色品质边框", 
             "蓝色品质边框", "紫色品质边框", "红色品质边框", "金色品质边框", "蒙版1", "非本职业图标01", "绑定图标—小锁", "前", "后", "黄色选中", "NEW"});
            }

            int idx = mItemIconAtlasMapper.IndexOf(key);
            if (idx == -1)
            {
                mItemIconAtlasMapper.Add(key);
                idx = mItemIconAtlasMapper.Count - 1;
            }
#endregion
            return idx;
        }

        private static List<string> mCommonMainMapper = new List<string>();
        //对应 common_main
        public static int GenCommonMainKey(string key)
        {
#region 初始化键名
            if (mCommonMainMapper.Count <= 0)
            {
                // Preset names take keys 0 through 14; other names are appended after them.
                mCommonMainMapper.AddRange(new string[] {"自己", "队友", "怪物", "BOSS", "NPC","暗器友", "暗器敌", "传送阵", "地面", "阻挡",
                "Shadow(107X40)", "等级背景", "xuetiao_bg3", "xuetiao", "lantiao"});
            }

            int idx = mCommonMainMapper.IndexOf(key);
            if (idx == -1)
            {
                mCommonMainMapper.Add(key);
                idx = mCommonMainMapper.Count - 1;
            }
#endregion
            return idx;
        }
    }
}
