/*
 * 竞技场开始倒计时: 激活后每帧减少Timer并显示剩下的整秒数, 到0时隐藏自己.
 */
using Assets.Script.UIView.Control;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    /// <summary>
    /// Counts Timer down by frame time and shows it rounded up to whole seconds, so 2.3 shows 3. At
    /// zero the object deactivates itself, which stops Update. The label is optional.
    /// </summary>
    public class ArenaStartTimerView : MonoBehaviour
    {
        public UIImageLabel 倒计时;
        public float Timer;

        void Update()
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0f)
            {
                gameObject.SetActive(false);
                return;
            }
            if (null != 倒计时)
            {
                倒计时.Text = Mathf.CeilToInt(Timer).ToString();
            }
        }
    }
}
