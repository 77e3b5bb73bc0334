/*
 * Stacks dropped-item notices in a column and scrolls them away one at a time. AddItem clones the
 * template under 滚动面板 at the next free Y, queues its view and starts timers only on the front
 * item. When the front item's short timer has fired with others waiting, or its long timer fires,
 * DoMoveUp runs. DoMoveUp lets Update slide the panel up by that item's height for about a second,
 * then removes the item and starts the next one's timers. mMoveUping is shared by the coroutine
 * and Update.
 */
using System;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class DropedItemViewPanel : MonoBehaviour
    {
        public UIPanel 面板;
        public GameObject 战利品模板;
        public GameObject 滚动面板;

        /// <summary>
        /// First-in first-out queue of visible notices; only the front one ever has its timers
        /// started here.
        /// </summary>
        private Queue<DropedItemView> mItemList = new Queue<DropedItemView>();
        /// <summary>
        /// Local Y for the next notice, lowered by each added item's height. With heights of 40
        /// each, items sit at 0 and -40 and the next goes to -80.
        /// </summary>
        private float mLastLinePosY;
        private bool mMoveUping;
        /// <summary>
        /// Scroll target: the panel's Y when the scroll starts plus the front item's height.
        /// </summary>
        private float mMoveUpAfterPosY;

        public void AddItem(int itemID, int count)
        {
            GameObject newItem = Instantiate(战利品模板) as GameObject;
            if (null != newItem)
            {
                newItem.name = 战利品模板.name;
                newItem.transform.parent = 滚动面板.transform;
                Vector3 newPos = newItem.transform.localPosition;
                newPos.x = 0;
                newPos.y = mLastLinePosY;
                newItem.transform.localPosition = newPos;
                newItem.transform.localScale = Vector3.one;
                newItem.SetActive(true);

                DropedItemView itemView = newItem.GetComponent<DropedItemView>();
                if (null != itemView)
                {
                    itemView.SetData(itemID, count);
                    itemView.OnTimeout += OnItemTimeout;
                    itemView.OnShortTimeout += OnItemShortTimeout;
                    // Only clones carrying a DropedItemView advance the next-line position and
                    // join the queue.
                    mLastLinePosY -= itemView.面板.height;
                    mItemList.Enqueue(itemView);
                }

                if (mItemList.Count > 0)
                {
                    DropedItemView topItem = mItemList.Peek();
                    if (null != topItem)
                    {
                        if (!gameObject.activeSelf)
                        {
                            gameObject.SetActive(true);
                        }
                        topItem.StartTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls only when another notice waits behind, so a lone notice stays until its long
        /// timeout.
        /// </summary>
        void OnItemShortTimeout()
        {
            if (mItemList.Count > 1)
            {
                StartCoroutine(DoMoveUp());
            }
        }

        /// <summary>
        /// Skipped while a scroll is already running.
        /// </summary>
        void OnItemTimeout()
        {
            if (!mMoveUping)
            {
                StartCoroutine(DoMoveUp());
            }
        }

        /// <summary>
        /// Sets the target, waits one second while Update moves the panel, then dequeues and
        /// destroys the front item. For example, with the panel at 0 and an item 40 high, the
        /// target is 40. Update adds 40 × deltaTime per frame, reaching and clamping at 40 after
        /// about a second.
        /// </summary>
        private System.Collections.IEnumerator DoMoveUp()
        {
            mMoveUping = true;
            if (mItemList.Count > 0)
            {
                DropedItemView item = mItemList.Peek();
                mMoveUpAfterPosY = 滚动面板.transform.localPosition.y + item.面板.height;
            }
            yield return new WaitForSeconds(1f);
            if (mItemList.Count > 0)
            {
                DropedItemView item = mItemList.Dequeue();
                Destroy(item.gameObject);
            }

            // With the queue empty, the panel and next-line position return to zero, so the next
            // notice starts at the top.
            if (mItemList.Count <= 0)
            {
                Vector3 pos = 滚动面板.transform.localPosition;
                pos.y = 0;
                滚动面板.transform.localPosition = pos;

                mLastLinePosY = 0f;
            }

            if (mItemList.Count > 0)
            {
                DropedItemView topItem = mItemList.Peek();
                if (null != topItem)
                {
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }
                    topItem.StartTimer();
                }
            }
            mMoveUping = false;
        }

        /// <summary>
        /// During a scroll this moves the panel toward the target. Otherwise, with more than one
        /// notice queued, it starts a scroll if the front item's short time has already passed.
        /// That covers a short timer that fired while the item was alone.
        /// </summary>
        void Update()
        {

            if (mMoveUping)
            {
                if (mItemList.Count > 0)
                {
                    DropedItemView item = mItemList.Peek();
                    if (null != item)
                    {
                        Vector3 localPos = 滚动面板.transform.localPosition;
                        localPos.y += item.面板.height * Time.deltaTime;
                        if (localPos.y > mMoveUpAfterPosY)
                        {
                            localPos.y = mMoveUpAfterPosY;
                        }
                        滚动面板.transform.localPosition = localPos;
                    }
                }
            }
            else if (mItemList.Count > 1)
            {
                DropedItemView topItem = mItemList.Peek();
                if (null != topItem && topItem.ShortTimeout)
                {
                    StartCoroutine(DoMoveUp());
                }
            }
        }
    }
}
