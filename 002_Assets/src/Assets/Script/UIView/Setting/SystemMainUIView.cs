/*
 * Sets up a fade-in settings panel and routes its buttons to popup dialogs or the platform SDK.
 * InitView runs the base setup first and stops with false if that fails, then hides the help,
 * contact and user-center objects. The relogin button opens a confirmation popup whose callback
 * hands the pressed button to the in-scene logic model.
 */
using UnityEngine;

namespace Assets.Script.UIView.Setting
{
    public class SystemMainUIView : UISingleViewFadePanel<SystemMainUIView>
    {
        public GameObject 帮助;
        public GameObject 联系客服;
        public GameObject PP用户中心;
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // The contact object's position is read before anything is hidden, so the user-center
            // object can be moved into that slot below.
            Vector3 联系客服local = 联系客服.transform.localPosition;
            Vector3 PP用户中心local = PP用户中心.transform.localPosition;

            帮助.SetActive(false);
            PP用户中心.SetActive(false);
            联系客服.SetActive(false);

            PP用户中心.transform.localPosition = 联系客服local;

            return true;
        }
        public void OnOpenVoiceSettings()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.音乐设置);
        }
        public void OnOpenMedicinesSettings()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.药品设置);
        }
        public void OnOpenNotice()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.公告, true);
        }
        public void OnOpenHelp()
        {
        }
        void OnContactus()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.联系客服);
        }
        public void OnOpenPPCenter()
        {
            PlatformSDKInterface.SDKShowUserCenter();
        }
        public void OnRelogin()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.确认提示, BackToLoginScene
                , Text.SharedShowStrings.返回登陆界面.ToString()
                , Text.SharedShowStrings.确定返回登陆界面吗 + "？");
        }

        /// <summary>
        /// Forwards the pressed button only when a scene logic model instance exists, and returns
        /// true either way.
        /// </summary>
        bool BackToLoginScene(Popup.弹框按钮 bt, params object[] ps)
        {
            if (null != Logic.Models.InSceneLogicModel.Inst)
            {
                Logic.Models.InSceneLogicModel.Inst.BackToLoginScene(bt);
            }
            return true;
        }



    }
}
