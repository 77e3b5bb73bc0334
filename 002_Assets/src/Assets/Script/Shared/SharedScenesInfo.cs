/*
 * Holds scene-wide shared state: static values for the top logic model and the scene page name, a
 * table of named scene page lists, and a table of monster positions read from the network. Each of
 * the three methods that fill, remove from or clear the monster table takes mMonsterBPLock, so
 * these calls exclude one another.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Objects;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    public class SharedScenesInfo : AutoSingleT<SharedScenesInfo>
    {
        public const int ScreenFadeMaskDepth = 100001;
        public static ILogicModel CurrentTopLogic;
        public static string LoadScenePageName = string.Empty;

        private object mMonsterBPLock;
        private Dictionary<int, Vector2> mMonsterBPList;

        private Dictionary<string, ScenePageList> mScenePageList;

        public SharedScenesInfo()
        {
            this.mMonsterBPLock = new object();
            this.mMonsterBPList = new Dictionary<int, Vector2>();

            var b = new Dictionary<string, ScenePageList>();
            // Only this one page name is registered; the indexer returns null for any other name.
            b.Add("单人副本页面", new ScenePageList());

            this.mScenePageList = b;
        }

        public ScenePageList this[string name]
        {
            get
            {
                if (mScenePageList.ContainsKey(name))
                {
                    return mScenePageList[name];
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces the monster table. The stream holds a count, then per monster its id and its x
        /// and y pixel coordinates, converted to Unity units with the sign of y flipped. For
        /// example, x 100 and y 40 are stored as the conversions of 100 and -40.
        /// </summary>
        public void ReadMonsterBP(System.IO.Stream s)
        {
            // The table is cleared before the count is read, so a count of zero still leaves it
            // empty. A repeated id makes Add throw.
            ClearMonsterBP();

            int n = 0;
            StreamUtils.Read(s, out n);
            if (n > 0)
            {
                lock (mMonsterBPLock)
                {
                    for (int i = 0; i < n; i++)
                    {
                        int id = 0;
                        int x = 0;
                        int y = 0;
                        StreamUtils.Read(s, out id);
                        StreamUtils.Read(s, out x);
                        StreamUtils.Read(s, out y);
                        mMonsterBPList.Add(id, new Vector2(SharedGlobalParams.PixelUnit2U3D(x), SharedGlobalParams.PixelUnit2U3D(-y)));
                    }
                }
            }
        }

        /// <summary>
        /// 杀死某怪物
        /// </summary>
        /// <param name="id"></param>
        public void RemoveMonsterBP(int id)
        {
            lock (mMonsterBPLock)
            {
                if (mMonsterBPList.ContainsKey(id))
                {
                    mMonsterBPList.Remove(id);
                }
            }
        }

        /// <summary>
        /// 清除怪物出生列表
        /// </summary>
        public void ClearMonsterBP()
        {
            lock (mMonsterBPLock)
            {
                mMonsterBPList.Clear();
            }
        }

        /// <summary>
        /// 场景页面列表
        /// </summary>
        public class ScenePageList
        {
        }
    }
}
