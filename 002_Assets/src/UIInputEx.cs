/*
 * Lets subscribers to OnSelectCheck veto NGUI input selection changes; with no subscriber it acts
 * as UIInput, and OnRealSelect always bypasses the check.
 */
using UnityEngine;

/// <summary>
/// UI控件EX版
/// 对于大部分基础功能，表现等同于原版
/// 只增加了一些游戏业务相关的功能
/// </summary>
[AddComponentMenu("NGUIEx/InputEx Field")]
public class UIInputEx : UIInput
{
	public delegate bool CheckEvent(bool isSelected);
	public event CheckEvent OnSelectCheck;
	protected override void OnSelect(bool isSelected)
	{
		if (OnSelectCheck != null)
		{
			// With several subscribers, only the last one's return value counts.
			if (OnSelectCheck.Invoke(isSelected))
			{
				base.OnSelect(isSelected);
			}
		}
		else
		{
			base.OnSelect(isSelected);
		}
	}

    public void OnRealSelect(bool isSelected)
    {
        base.OnSelect(isSelected);
    }
}
