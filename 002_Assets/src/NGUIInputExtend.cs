/*
 * Input field that reports the caret's range through OnInputSelect: on taking the input focus the
 * caret stands at the end of the text, so start and end are both its length.
 */
using UnityEngine;

/// <summary>
/// UI控件扩展版，通知输入框的选中范围
/// </summary>
public class NGUIInputExtend : UIInput
{
    public delegate void SelectEvent(int start, int end);
    public event SelectEvent OnInputSelect;

    protected override void OnSelect(bool isSelected)
    {
        base.OnSelect(isSelected);
        if (isSelected && OnInputSelect != null)
        {
            OnInputSelect(value.Length, value.Length);
        }
    }
}
