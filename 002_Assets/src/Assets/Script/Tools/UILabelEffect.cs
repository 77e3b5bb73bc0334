/*
 * The game's preset label outlines, each with its outline colour: the common text outline and
 * the outline of activity copy-scene names.
 */
using UnityEngine;

namespace Assets.Script.Tools
{
    public static class UILabelEffect
    {
        public class 描边
        {
            public readonly Color color;

            public 描边(Color c)
            {
                color = c;
            }

            /// <summary>给标签描上这种边</summary>
            public void FillLabel(UILabel label)
            {
                label.effectStyle = UILabel.Effect.Outline;
                label.effectColor = color;
            }
        }

        public static readonly 描边 公用文字描边 = new 描边(new Color(0.2f, 0.1f, 0f, 1f));
        public static readonly 描边 活动副本名描边 = new 描边(new Color(0.5f, 0f, 0f, 1f));
    }
}
