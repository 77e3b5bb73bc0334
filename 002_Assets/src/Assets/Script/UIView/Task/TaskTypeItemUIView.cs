/*
 * Fills one task-category header: the type name, a "(count/total)" counter and a claimable badge,
 * which SetData always hides.
 */
using UnityEngine;
using Assets.Script.Text;

namespace Assets.Script.UIView.Task
{
    public class TaskTypeItemUIView : MonoBehaviour
    {
        public 任务类型 任务类型 = 任务类型.max;
        public GameObject 任务容器;
        public GameObject 有可领取角标;
        public UILabel 类型名;
        public UILabel 任务数量;
        public UIWidget 展开背景;
        public TweenScale 缩放动画;

        private bool mStarted = false;

        public bool Started
        {
            get { return mStarted; }
            set { mStarted = value; }
        }
        public bool SetData(任务类型 t, int count, int totalCount)
        {
            任务类型 = t;
            // The enum member name is used directly as the label text.
            类型名.text = 任务类型.ToString();
            任务数量.text = "（" + count + "/" + totalCount + "）";
            有可领取角标.SetActive(false);
            return true;
        }
    }
}
