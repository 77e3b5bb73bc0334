/*
 * Runs one entry of the path-finding tracker list. One of three SetParams overloads configures it
 * as an NPC function (including task dialogue), a scene transfer point, or a tracked task. Each
 * overload toggles which children are visible, and the task-type icon and completion mark are
 * optional, so they are null-checked. OnSelectItem picks its action by which state is set: a
 * transfer point first, then task data, otherwise the NPC is looked up and the local player
 * controller is sent toward it.
 */
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  public class FindWayTrackerItem : MonoBehaviour {
    public UILabel Npc名;
    public UISprite 任务类型;
    public UILabel 名字;
    public UISprite 完成标志;

    private int mNpcID;
    private int mTaskID;
    /// <summary>
    /// These two are set only by their own overloads and never cleared, so if an item is reused
    /// with another overload, an earlier transfer point or task still takes priority in
    /// OnSelectItem.
    /// </summary>
    private SceneTransPoint mTransPoint;
    private TaskData mTaskData;
    private Npc功能类型 mNpcFuncType = Npc功能类型.max;

    public void SetParams(int id, Npc功能类型 ft, int taskID) {
      mNpcID = id;
      mNpcFuncType = ft;
      mTaskID = taskID;
      // Task dialogue hides the NPC-name row through its parent and shows the task name, type icon
      // and completion state from the shared task info instead.
      if (mNpcFuncType == Npc功能类型.任务对话) {
        var taskVal = TaskLuaTable.Inst[mTaskID];
        Npc名.transform.parent.gameObject.SetActive(false);

        if (null != 任务类型) {
          任务类型.gameObject.SetActive(true);
        }

        名字.text = taskVal.Name;

        if (null != 任务类型) {
          任务类型.spriteName = taskVal.TypeImageName;
        }

        var taskData = AutoSingleT<SharedTaskInfo>.Inst[taskID];
        if (null != 完成标志) {
          完成标志.gameObject.SetActive(true);
          if (taskData.Compleate) {
            完成标志.spriteName = "已完成";
          } else {
            完成标志.spriteName = "未完成";
          }
        }
      } else {
        if (null != 完成标志) {
          完成标志.gameObject.SetActive(false);
        }

        if (null != 任务类型) {
          任务类型.gameObject.SetActive(false);
        }

        Npc名.transform.parent.gameObject.SetActive(true);

        var val = NpcLuaTable.Inst[mNpcID];
        Npc名.text = val.Name;
        // The name label shows the enum name of the NPC function type.
        名字.text = ft.ToString();
      }
    }

    public void SetParams(SceneTransPoint tp) {
      mTransPoint = tp;

      if (null != 完成标志) {
        完成标志.gameObject.SetActive(false);
      }

      if (null != 任务类型) {
        任务类型.gameObject.SetActive(false);
      }

      Npc名.transform.parent.gameObject.SetActive(true);
      Npc名.text = SharedShowStrings.传送.ToString();
      名字.text = mTransPoint.name;
    }

    public void SetParams(TaskData taskData) {
      mTaskID = taskData.taskID;
      mTaskData = taskData;
      var taskVal = TaskLuaTable.Inst[mTaskID];
      Npc名.transform.parent.gameObject.SetActive(false);

      if (null != 任务类型) {
        任务类型.gameObject.SetActive(true);
      }

      // A task missing from the table shows "???" and leaves the type icon's sprite unchanged.
      if (null == taskVal) {
        名字.text = "???";
      } else {
        名字.text = taskVal.Name;
      }


      if (null != 任务类型 && null != taskVal) {
        任务类型.spriteName = taskVal.TypeImageName;
      }

      if (null != 完成标志) {
        完成标志.gameObject.SetActive(true);
        if (taskData.Compleate) {
          完成标志.spriteName = "已完成";
        } else {
          完成标志.spriteName = "未完成";
        }
      }
    }

    public void OnSelectItem() {
      if (null != mTransPoint) {
        H2DLocalPlayerController.LocalPlayerController.OnFindWay(mTransPoint);
      } else if (null != mTaskData) {
        UIView.Task.TaskMainUIView.OnTaskTracker(mTaskData, null);
      } else {
        // If the NPC is not found in the manager, selecting does nothing; otherwise its local
        // position is passed along with the NPC ID, function type and task ID.
        var npc = AutoSingleT<NpcManager>.Inst.FindNpc(mNpcID);
        if (null != npc) {
          var tagPos = npc.CtrlTrans.localPosition;
          H2DLocalPlayerController.LocalPlayerController.OnFindWay(tagPos, mNpcID, mNpcFuncType, mTaskID);
        }
      }
    }
  }
}
