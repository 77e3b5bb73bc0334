/*
 * Declares the task and trash item kinds, which add no data and only override ItemType so that
 * callers can tell them apart from other ItemBaseData items.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    /// <summary>
    ///     任务物品
    /// </summary>
    public class TaskItemData : ItemBaseData
    {
        public TaskItemData()
        {

        }
        public override 物品类型 ItemType
        {
            get
            {
                return 物品类型.任务;
            }
        }
    }

    /// <summary>
    ///     垃圾道具
    /// </summary>
    public class TrashItemData : ItemBaseData
    {
        public TrashItemData()
        {
        }
        public override 物品类型 ItemType
        {
            get { return 物品类型.垃圾; }
        }
    }
}
