/*
 * Singleton that opens the shared Lua state and runs the data-table entry script once, on the
 * first call to Begining or Inst. It registers no Lua functions, because its method list is empty.
 * Destroy only drops the singleton reference and leaves the static Lua state in place.
 */
namespace Assets.Script.LuaSupport.LuaGameLogic
{
    /// <summary>
    /// 数据表脚本解释器入口
    /// </summary>
    public class LuaGameLogicMain : LuaScriptDelegate
    {
        private static LuaGameLogicMain mInst = null;

        #region 静态变量

        public static string LUA数据表脚本路径 = "GameLogic";
        public static string LUA数据表脚本入口文件 = "main.lua";

        #endregion 静态变量

        #region 对外方法

        public static void Begining()
        {
            if (mInst == null)
            {
                mInst = new LuaGameLogicMain();
                mInst.Init();
            }
        }

        #endregion 对外方法

        #region 对外属性

        public static LuaGameLogicMain Inst { get { if (mInst == null) { mInst = new LuaGameLogicMain(); mInst.Init(); } return mInst; } }

        public static void Destroy()
        {
            if (mInst != null)
            {
                mInst = null;
            }
        }

        #endregion 对外属性

        #region 重写方法

        /// <summary>
        /// With the default statics this is GameLogic/main.lua; changes to the statics take effect
        /// only if made before the first Init.
        /// </summary>
        protected override string LUAEntryFileName { get { return string.Format("{0}/{1}", LUA数据表脚本路径, LUA数据表脚本入口文件); } }

        protected override string[] MethodNameList()
        {
            var retList = new System.Collections.Generic.List<string>();

            return retList.ToArray();
        }

        #endregion 重写方法

        private void Init()
        {
            InitLuaLib();

        }
    }
}
