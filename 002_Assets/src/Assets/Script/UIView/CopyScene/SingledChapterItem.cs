/*
 * Binds one chapter tab to its chapter table row, storing the ID and showing the name for the list
 * view.
 */
namespace Assets.Script.UIView.CopyScene
{
    using System.Runtime.CompilerServices;
    using Assets.Script;
    using Assets.Script.LuaSupport.LuaDataTable;
    using UnityEngine;

    public class SingledChapterItem : MonoBehaviour
    {
        public UILabel 副本名;
        public int 章节ID;
        public int 步骤;
        public UIToggle 选中按钮;
        public UIWidget 底板;
        public GameObject 选中状态;

        /// <summary>
        /// select only ever turns the toggle on. An unknown chapter ID returns false and leaves the
        /// item as it was.
        /// </summary>
        public bool SetData(int id, int index, bool select)
        {
            ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[id];
            if (desc == null)
            {
                return false;
            }

            this.章节ID = id;
            this.副本名.text = desc.Name;
            if (select)
            {
                this.选中按钮.value = true;
            }
            return true;
        }
    }
}
