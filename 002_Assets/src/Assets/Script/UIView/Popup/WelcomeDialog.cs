/*
 * Shows the welcome popup with one of its two logo-and-text pairs and exposes itself through the
 * static Inst while open. On close it clears Inst and asks the main view, if one exists, to
 * refresh its guide.
 */
using Assets.Script.UIView.Main;
using UnityEngine;
namespace Assets.Script.UIView.Popup
{
    public class WelcomeDialog : PopupDialogView
    {
        public static WelcomeDialog Inst = null;

        public GameObject 斗战西游LOGO;

        public GameObject 格斗西游LOGO;

        public GameObject 斗战西游文字;

        public GameObject 格斗西游文字;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            WelcomeDialog.Inst = this;
            this.斗战西游LOGO.SetActive(false);
            this.斗战西游文字.SetActive(false);
            this.格斗西游LOGO.SetActive(true);
            this.格斗西游文字.SetActive(true);
            return true;
        }

        public override void OnClose()
        {
            WelcomeDialog.Inst = null;
            if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateGuide(true, true);
            }
            base.OnClose();
        }
    }
}
