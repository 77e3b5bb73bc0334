/*
 * One emoticon cell in the picker: SetParams sets its name and animation frames, and OnSelected
 * hands the name to whichever open view can take it.
 */
using System;
using UnityEngine;

namespace Assets.Script.UIView.Chat
{
    public class ChatEmoticonItem : MonoBehaviour
    {
        public UISpriteAnimation 动画;
        public string 表情名 = String.Empty;

        public void SetParams(string n, string format, int fps)
        {
            表情名 = n;
            动画.namePrefix = format;
            动画.framesPerSecond = fps;
        }

        /// <summary>
        /// Views are tried in this fixed order and only the first open one gets the emoticon; if
        /// none is open the selection is dropped. ChatMainView appends it to its input as [/name].
        /// </summary>
        void OnSelected()
        {
            if (null != UISingleViewFadePanel<ChatMainView>.Inst)
            {
                UISingleViewFadePanel<ChatMainView>.Inst.AddEmoticon(表情名);
            }
            else if (null != UISingleViewFadePanel<CopyScene.CopySceneRoomView>.Inst)
            {
                UISingleViewFadePanel<CopyScene.CopySceneRoomView>.Inst.AddEmoticon(表情名);
            }
            else if (null != UISingleViewFadePanel<PVP.RingRoomView>.Inst)
            {
                UISingleViewFadePanel<PVP.RingRoomView>.Inst.AddEmoticon(表情名);
            }
            else if (null != UISingleViewFadePanel<CopyScene.ItemAssigningLeaderView>.Inst)
            {
                UISingleViewFadePanel<CopyScene.ItemAssigningLeaderView>.Inst.AddEmoticon(表情名);
            }
            else if (null != UISingleViewFadePanel<CopyScene.ItemAssigningCastDiceView>.Inst)
            {
                UISingleViewFadePanel<CopyScene.ItemAssigningCastDiceView>.Inst.AddEmoticon(表情名);
            }
        }
    }
}
