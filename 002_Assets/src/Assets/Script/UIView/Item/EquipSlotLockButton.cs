/*
 * A UIWidget that reports a slot number: OnTigger raises OnSlotClicked with the value in 槽, and
 * does nothing when no handler is subscribed.
 */
using System;
using Assets.Script.Shared;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.UIView.Control;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Popup;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Template;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.Item
{
    public class EquipSlotLockButton : UIWidget
    {
        /// <summary>
        /// Defaults to -1 until assigned, and that value is passed unchanged to handlers.
        /// </summary>
        public int 槽 = -1;

        /// <summary>
        /// 去掉装备
        /// </summary> 
        public delegate void EventHandler(int slot);
        public event EventHandler OnSlotClicked;

        private void OnTigger()
        {
            if( null != OnSlotClicked )
            {
                OnSlotClicked( 槽 );
            }
        }
    }
}
