/*
 * The base of the game's scene logics (LoginLogicModel, InSceneLogicModel), its shared part: the
 * resource finders (resource name to real file, one per ResourceType), the script index bundles and
 * the shared materials that LogicModelBase loads at start (LogicModel.Messages.cs holds the rest).
 * The start-up progress: OnStartupProg counts each start-up step done (the data-table loader calls
 * it after each table).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Logic.Models
{
    public partial class LogicModel
    {
        /// <summary>
        /// 场景载入所用的时间(秒), 计时从进入场景前算起
        /// </summary>
        public const float LOADSCENE_TIME = 1f;

        public static Dictionary<byte, Dictionary<string, string>> mResourceFinder = new Dictionary<byte, Dictionary<string, string>>();
        public static Dictionary<byte, AssetBundle> mResourceScriptIndexBundle = new Dictionary<byte, AssetBundle>();
        public static Dictionary<byte, Material> mSharedMaterialList = new Dictionary<byte, Material>();

        public static byte StartupAtlasMaxProg;

        public static int StartupProg { get; private set; }

        public static void OnStartupProg()
        {
            ++StartupProg;
        }

        public static Dictionary<string, string> GetResFinder(ResourceType t)
        {
            Dictionary<string, string> finder;
            return mResourceFinder.TryGetValue((byte)t, out finder) ? finder : null;
        }

        public static string GetResName(ResourceType t, string n)
        {
            var finder = GetResFinder(t);
            string realName;
            if (null != finder && null != n && finder.TryGetValue(n, out realName))
            {
                return realName;
            }
            return string.Empty;
        }
    }
}
