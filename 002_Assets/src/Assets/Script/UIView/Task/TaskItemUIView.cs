/*
 * Fills one task list row from a TaskData and that task's entry in the task Lua table.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using UnityEngine;

namespace Assets.Script.UIView.Task
{
    public class TaskItemUIView : MonoBehaviour
    {
        public int 任务ID = -1;
        public UISprite 完成状态;
        public UILabel 任务名;
        public GameObject 可领取角标;

        public bool SetData(TaskData t)
        {
            // With no table entry for the task ID, returns false and leaves the stored ID, name
            // and sprite unchanged.
            TaskLuaTable.ValDesc td = TaskLuaTable.Inst[t.taskID];
            if (null == td)
            {
                return false;
            }
            任务ID = t.taskID;
            任务名.text = td.Name;
            if (t.Compleate)
            {
                完成状态.spriteName = "已完成";
            }
            else
            {
                完成状态.spriteName = "未完成";
            }
            // The claimable badge is hidden on every successful call.
            可领取角标.SetActive(false);
            return true;
        }

    }
}
