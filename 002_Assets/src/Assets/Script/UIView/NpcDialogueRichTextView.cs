/*
 * Renders NPC dialogue rich text. The USERNAME tag becomes the local player's actor name, and
 * every other tag goes to the base SimpleRichText handling.
 */
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using UnityEngine;

namespace Assets.Script.UIView
{

/* NPC对话的富文本类 */
public class NpcDialogueRichTextView : SimpleRichText
{
    protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
    {
        switch (tag)
        {
            case HtmlTagType.USERNAME:
                {
                    // Returning true reports the tag as handled.
                    OnCreateText(LocalPlayer.Inst.ActorName);
                    return true;
                }
            default:
                return base.OnHandleTagBegin(tag, value);
        }
    }
}

} // end of namespace Assets.Script.UIView
