/*
 * Displays the header of a timed activity: its name, open dates, an expandable description and a
 * reward marker. SetParam formats the date range and calls OnUnfold, which toggles the 展开 and 收起
 * objects. When unfolding, OnUnfold sets the description text and reads back whether it holds an
 * enabled action, which updates the activity's CanRewrad flag.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;

namespace Assets.Script.UIView.Activity
{
    public class ActivityTimerTitelItem : MonoBehaviour
    {
        #region inspector参数
        public UILabel 开放日期;
        public UILabel 活动名;
        public GameObject 展开;
        public GameObject 收起;
        public UIWidget 底版;
        public GameObject 奖励红点;
        public TimerActivityRichText 描述;
        #endregion

        private UIToggle mToggle;
        private int mActivityID = -1;

        public int ActID
        {
            get
            {
                return mActivityID;
            }
        }

        public void SetParam(ActivityInfo info, bool unfold)
        {
            if (null == mToggle)
            {
                mToggle = GetComponent<UIToggle>();
            }

            mActivityID = info.ID;
            活动名.text = info.Name;

            // Both dates give "start~end", a single date is shown alone, and no dates give the 无期限
            // text.
            if (!string.IsNullOrEmpty(info.StartDate) && !string.IsNullOrEmpty(info.EndedDate))
            {
                开放日期.text = info.StartDate + "~" + info.EndedDate;
            }
            else if (!string.IsNullOrEmpty(info.StartDate))
            {
                开放日期.text = info.StartDate;
            }
            else if (!string.IsNullOrEmpty(info.EndedDate))
            {
                开放日期.text = info.EndedDate;
            }
            else
            {
                开放日期.text = SharedShowStrings.无期限.ToString();
            }

            // OnUnfold runs before the marker is set, so CanRewrad already reflects the unfolded
            // description.
            OnUnfold(unfold, info);

            奖励红点.SetActive(info.CanRewrad);
        }

        public void OnUnfold(bool b, ActivityInfo info)
        {
            // Cleared before SetText so that a value left from an earlier description is not read
            // back as this activity's reward state.
            描述.HasEnabledAction = false;
            if (b)
            {
                收起.SetActive(false);
                展开.SetActive(true);
                if (info != null)
                {
                    描述.活动ID = info.ID;
                    描述.SetText(info.Desc);

                    bool oldisr = info.CanRewrad;
                    info.CanRewrad = 描述.HasEnabledAction;
                    // Only a change refreshes the reward indicators of ActivityView and
                    // NoFightMainView, whichever of them are open.
                    if (oldisr != info.CanRewrad)
                    {
                        if (null != UISingleViewFadePanel<ActivityView>.Inst)
                        {
                            UISingleViewFadePanel<ActivityView>.Inst.OnUpdateCanRewardTimerIcons(ActivityView.CanRewardTimer());
                        }
                        if (null != UISingleViewFadePanel<Main.NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<Main.NoFightMainView>.Inst.OnUpdateCanEnterActivity(ActivityView.CanEnterD2D(), ActivityView.CanRewardTimer());
                        }
                    }
                }
            }
            else
            {
                展开.SetActive(false);
                收起.SetActive(true);
            }
        }

        public void OnGoTo()
        {

        }
    }
}
