/*
 * A hint panel that shows on 文字 what IntroTextManager hands it: a text (left), a text
 * with its seconds (center: the text clears when they are up) or a local player's attribute and
 * its change (notice).
 */
namespace Assets.Script.UIView.Intro
{
    using Assets.Script.LuaSupport.LuaDataTable;

    public class IntroTextPanel : IntroBasePanel
    {
        public UILabel 文字;

        public override void SetParams(params object[] ps)
        {
            this.文字.text = ps[0] is 属性项类型 ? ps[0] + ((double)ps[1]).ToString("+0.##;-0.##") : ps[0] as string;
            base.CancelInvoke("ClearText");
            if (ps.Length > 1 && ps[1] is float)
            {
                base.Invoke("ClearText", (float)ps[1]);
            }
        }

        private void ClearText()
        {
            this.文字.text = string.Empty;
        }
    }
}
