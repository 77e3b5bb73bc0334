/*
 * 强化材料弹框按钮的状态.
 */
namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// Enum whose only member is max.
    /// </summary>
    public enum PackBtnState
    {
        max
    }
}
