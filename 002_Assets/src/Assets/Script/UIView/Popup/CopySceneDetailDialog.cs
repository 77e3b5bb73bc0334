/*
 * Shows a copy scene's title, description and output, all read from InstanceLuaTable. InitView
 * looks up the instance ID that SetParam stored. An ID with no entry leaves the texts unchanged.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class CopySceneDetailDialog : PopupDialogView
    {
        public Control.SimpleRichText 产出;

        int mInstID;

        protected override void SetParam(params object[] ps)
        {
            // ps[0] must be an int. It is read before base.SetParam handles the arguments.
            mInstID = (int)ps[0];
            base.SetParam(ps);
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            var insheet = InstanceLuaTable.Inst[mInstID];
            if (insheet != null)
            {
                // The title combines the instance type and the instance's name through
                // SharedShowFormat.任务标题.
                this.标题.text = string.Format(SharedShowFormat.任务标题, insheet.InsType.ToString(), insheet.HorName);
                this.内容.SetText(insheet.Desc);
                this.产出.SetText(insheet.Output);
            }

            return true;
        }
    }
}
