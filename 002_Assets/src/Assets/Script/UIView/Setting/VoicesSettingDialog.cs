/*
 * Shows music and sound toggles loaded from the user config and writes both back to it in OnApply,
 * which then closes the dialog.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
namespace Assets.Script.UIView.Setting
{
    public class VoicesSettingDialog : PopupDialogView
    {
        public UIToggle 音乐;

        public UIToggle 音效;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            SharedUserConfig inst = AutoSingleT<SharedUserConfig>.Inst;
            // Config values come back as objects and are unboxed to bool, so each entry must hold
            // a bool.
            this.音乐.value = (bool)inst[UserConfigType.music];
            this.音效.value = (bool)inst[UserConfigType.sound];
            return true;
        }

        private void OnApply()
        {
            SharedUserConfig inst = AutoSingleT<SharedUserConfig>.Inst;
            inst[UserConfigType.music] = this.音乐.value;
            inst[UserConfigType.sound] = this.音效.value;
            this.OnClose();
        }
    }
}
