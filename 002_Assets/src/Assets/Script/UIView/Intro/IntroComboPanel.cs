/*
 * The combo area's hint panel: 连击数 shows the local player's combo count (SetCombo), 击飞数 how
 * many times in a row a monster was knocked up (SetClobber hands the monster's ID and the count).
 */
namespace Assets.Script.UIView.Intro
{
    public class IntroComboPanel : IntroBasePanel
    {
        public UILabel 连击数;

        public UILabel 击飞数;

        public override void SetParams(params object[] ps)
        {
            if (ps.Length == 1)
            {
                this.连击数.text = ps[0].ToString();
            }
            else
            {
                this.击飞数.text = ps[1].ToString();
            }
        }
    }
}
