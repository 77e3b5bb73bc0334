/*
 * Stores one hint panel per IntroPanelArea through the indexer, and each Add or Set method hands
 * its arguments through Show to one area's panel. A message for an area with no panel is dropped.
 * The argument shapes differ by area: center gets a text and seconds, left and debug a text,
 * notice an attribute and its change, and combo either a count or an actor ID with a count.
 * SetClobber also records each actor's count in a dictionary keyed by actor ID.
 */
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;

namespace Assets.Script.UIView.Intro
{
    /// <summary>
    /// 提示文字管理：各区域的提示面板登记到这里，提示文字交给对应区域的面板显示，
    /// 该区域没有面板时文字不显示
    /// </summary>
    public class IntroTextManager : AutoSingleT<IntroTextManager>
    {
        /// <summary>
        /// One slot per area, indexed by the enum's value.
        /// </summary>
        private IntroBasePanel[] mPanels = new IntroBasePanel[(int)IntroPanelArea.max];

        /// <summary>
        /// 各角色被连续击飞的次数
        /// </summary>
        private Dictionary<string, short> mClobbers = new Dictionary<string, short>();

        public IntroBasePanel this[IntroPanelArea a]
        {
            // Reads of areas at or past max give null, and writes to them are ignored.
            get { return a < IntroPanelArea.max ? mPanels[(int)a] : null; }
            set
            {
                if (a < IntroPanelArea.max)
                    mPanels[(int)a] = value;
            }
        }

        private void Show(IntroPanelArea a, params object[] ps)
        {
            var panel = this[a];
            if (null != panel)
                panel.SetParams(ps);
        }

        /// <summary>
        /// 屏幕中间显示一段时间的提示
        /// </summary>
        public void AddIntroTimer(string text, float time)
        {
            // The float seconds value is what IntroTextPanel uses to schedule clearing the text.
            Show(IntroPanelArea.center, text, time);
        }

        public void AddLeftIntro(string text)
        {
            Show(IntroPanelArea.left, text);
        }

        public void AddDebugIntro(string format, params object[] args)
        {
            Show(IntroPanelArea.debug, string.Format(format, args));
        }

        /// <summary>
        /// 本地玩家属性变化的提示
        /// </summary>
        public void AddLPAttrChange(属性项类型 t, double v)
        {
            // t and v reach the panel as an attribute and a double, which IntroTextPanel shows as
            // the attribute followed by a signed number.
            Show(IntroPanelArea.notice, t, v);
        }

        public void SetCombo(short combo)
        {
            // A single argument, which IntroComboPanel treats as the combo count.
            Show(IntroPanelArea.combo, combo);
        }

        public void SetClobber(string actorID, short comboFly)
        {
            // Overwrites any earlier count for the same actor.
            mClobbers[actorID] = comboFly;
            // Two arguments, so IntroComboPanel shows the second one, the knock-up count, in 击飞数.
            Show(IntroPanelArea.combo, actorID, comboFly);
        }

        public void RemoveColbber(string actorID)
        {
            mClobbers.Remove(actorID);
        }

        public void ClearClobber()
        {
            mClobbers.Clear();
        }
    }
}
