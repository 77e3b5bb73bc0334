/*
 * Reads every registered Lua data table into its reader, one table per frame, then marks loading
 * done and destroys its own game object. For each type it looks up a global whose name is built
 * from the enum, parses that global if it is a table, and reports startup progress after each
 * type.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Script.LuaSupport
{
    /// <summary>
    /// LUA表读取器
    /// </summary>
    internal class LuaDataTableLoader : MonoBehaviour
    {
        private IEnumerator Start()
        {
            foreach (var type in LuaDataTableProxy.mDataReader.Keys)
            {
                // For the Vitality type, the global looked up is __VitalityTable.
                var tn = "__" + ((LuaTableType)type).ToString() + "Table";
                LuaScriptDelegate.mLuaState.GetGlobal(tn);
                var top = LuaScriptDelegate.mLuaState.GetTop();
                //开始读取table数据
                if (LuaScriptDelegate.mLuaState.IsTable(top))
                {
                    #region 读取数据表

                    if (!LuaDataTableProxy.mDataReader[type].ReadTable(LuaScriptDelegate.mLuaState.ToObject(top) as UniLua.LuaTable))
                    {
                        // A failed table is logged and shown in an error popup, but loading still
                        // goes on with the next type.
                        Debug.LogError("读取LUA数据表" + tn + "失败");
                        Script.UIView.Popup.PopupDialogView.Popup(Script.UIView.Popup.弹框类型.错误提示, "读取LUA数据表" + tn + "失败");
                    }
                    LuaScriptDelegate.mLuaState.Pop(1);

                    #endregion 读取数据表
                }
                else
                {
                    LuaScriptDelegate.mLuaState.Pop(1);
                }

                yield return 0;//让出控制权
                Script.Logic.Models.LogicModel.OnStartupProg();
            }
            Destroy(gameObject);
            LuaDataTableProxy.Loader = null;
            LuaDataTableProxy.Loaded = true;
        }
    }
}
