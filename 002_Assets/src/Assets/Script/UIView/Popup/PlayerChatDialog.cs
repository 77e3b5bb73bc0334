/*
 * Shows a chat bubble above a player's head that tracks that player and closes itself after a
 * countdown. SetParam places the bubble at the player's head, starts the DoFollowPos coroutine
 * that moves and mirrors it every fixed step, shows the message and re-sorts panel depths across
 * all open bubbles. A static list shared by every instance sets that draw order, with the newest
 * bubble last. UpdateBefore counts mTimer down each frame and calls OnClose once it runs out or
 * the player is gone, and mClosing makes closing happen only once. ChangeText and ChangeTimer
 * restart the countdown on a bubble that is already open.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Logic.Models;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Chat;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// 聊天框
    /// </summary>
    public class PlayerChatDialog : CheckDistAndTouchDialog
    {
        public Transform 翻转面板;
        public Transform 文本面板;
        /// <summary>
        /// SetParam overwrites this with 30 every time, so the countdown starts at 30 seconds
        /// unless ChangeTimer sets another value later.
        /// </summary>
        public float 自动消失时间 = 5;
        /// <summary>
        /// Added to the head position while the player is alive: x goes to the side the player
        /// faces and y goes above the head height. It is not used while the player is dead.
        /// </summary>
        public Vector2 偏移量 = new Vector2(0, 0.3f);

        /// <summary>
        /// Shared by all bubbles; a bubble's index i in this list gives it depth StartDepth + i*10.
        /// </summary>
        private static readonly List<PlayerChatDialog> mDialogList = new List<PlayerChatDialog>();

        /// <summary>
        /// For example, the third bubble in the list (i = 2) gets depth -9980, while the local
        /// player's own bubble is pinned at -1 so it draws above everyone else's.
        /// </summary>
        private static int StartDepth = -10000;

        private Player mPlayerInst;
        private float mTimer;
        private bool mClosing;

        protected override void SetParam(params object[] ps)
        {
            自动消失时间 = 30;
            内容.Clear();
            // Needs exactly a Player and a ChatMessage; with any other count the bubble is not
            // placed and the countdown is not reset.
            if (2 == ps.Length)
            {
                mPlayerInst = ps[0] as Player;
                ChatMessage message = ps[1] as ChatMessage;
                //转换为Nguiworld的位置
                var screenPos = mPlayerInst.CtrlTrans.position;
                screenPos.y += mPlayerInst.HeadHeight;
                var worldPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(screenPos);
                transform.position = worldPos;

                // Both objects are handed to the base class before base.SetParam runs further
                // down.
                源对象 = LocalPlayer.Inst.Controller;
                目标对象 = mPlayerInst.Controller;

                StartCoroutine(DoFollowPos(mPlayerInst.Controller, mPlayerInst.HeadHeight));

                ChatRichTextView txt = 内容 as ChatRichTextView;
                txt.PlayerPopMsg(message);

                // Remove then Add moves a reused bubble to the end of the list, so its latest
                // message gets the highest depth among other players' bubbles.
                if (mDialogList.Contains(this))
                {
                    mDialogList.Remove(this);
                }
                mDialogList.Add(this);
                for (int i = 0; i < mDialogList.Count; i++)
                {
                    PlayerChatDialog dialog = mDialogList[i];
                    if (null != dialog)
                    {
                        if (dialog.mPlayerInst == LocalPlayer.Inst)
                        {
                            dialog.RootPanel.depth = -1;
                        }
                        else
                        {
                            dialog.RootPanel.depth = StartDepth + i*10;
                        }
                    }
                }

                // Called only after the depths and the two objects above are set.
                base.SetParam(ps);

                mTimer = 自动消失时间;
            }
        }

        public void ChangeText(ChatMessage msg)
        {
            ChatRichTextView txt = 内容 as ChatRichTextView;
            txt.PlayerPopMsg(msg);
            mTimer = 自动消失时间;
        }

        public void ChangeTimer(float timer)
        {
            自动消失时间 = timer;
            mTimer = 自动消失时间;
        }

        /// <summary>
        /// 跟随角色移动
        /// </summary>
        /// <param name="npcObj"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        IEnumerator DoFollowPos(GameObject npcObj, float height)
        {
            // The second null check after the wait catches a player cleared during the wait and
            // closes the bubble.
            while (mPlayerInst != null)
            {
                yield return new WaitForFixedUpdate();
                if (mPlayerInst == null)
                {
                    OnClose();
                }
                else
                {
                    // Worked example with the default offset (0, 0.3) and height 2: an alive
                    // player's bubble sits 2.3 above the controller, and a dead player's sits 1.2
                    // above it.
                    float faceDir = mPlayerInst.FaceDirection;
                    if (null != npcObj)
                    {
                        Vector3 worldPos = npcObj.transform.position;
                        if (!mPlayerInst.Alive)
                        {
                            worldPos.y += height*0.6f;
                        }
                        else
                        {
                            if (faceDir >= 0)
                            {
                                worldPos.x += 偏移量.x;
                            }
                            else
                            {
                                worldPos.x -= 偏移量.x;
                            }
                            worldPos.y += height + 偏移量.y;
                        }
                        var screenPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(worldPos);
                        transform.position = screenPos;
                    }

                    // A facing value of zero or more mirrors both panels with x scale -1. 文本面板
                    // gets the same scale, so it must be assigned whenever 翻转面板 is.
                    if (null != 翻转面板)
                    {
                        Vector3 scale = Vector3.one;
                        if (faceDir >= 0)
                        {
                            scale.x = -1;
                        }
                        else
                        {
                            scale.x = 1;
                        }
                        翻转面板.localScale = scale;
                        文本面板.localScale = scale;
                    }
                }
            }
        }

        protected override void UpdateBefore()
        {
            if (mClosing)
            {
                return;
            }
            // Closes when the player is gone or the countdown is done, and skips base.UpdateBefore
            // on that frame.
            if (null == mPlayerInst || mTimer <= 0)
            {
                OnClose();
                return;
            }
            base.UpdateBefore();
            mTimer -= Time.deltaTime;
        }

        public override void OnClose()
        {
            // Makes a second call do nothing, so the bubble is not removed or closed twice.
            if (mClosing)
            {
                return;
            }
            if (mDialogList.Contains(this))
            {
                mDialogList.Remove(this);
            }
            base.OnClose();
            mClosing = true;
        }

        protected override void DestroyImpl()
        {
            // Removing the bubble here too means a bubble destroyed without OnClose does not stay
            // in the shared list that the depth loop walks.
            if (mDialogList.Contains(this))
            {
                mDialogList.Remove(this);
            }
            base.DestroyImpl();
        }
    }
}
