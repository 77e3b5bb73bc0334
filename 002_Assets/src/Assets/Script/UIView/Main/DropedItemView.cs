/*
 * Shows one dropped item and runs two one-shot timers that its owner listens to. The item's icon,
 * quality-coloured name and count are shown. StartTimer launches both coroutines at most once.
 * After 0.8 seconds ShortTimeout becomes true and OnShortTimeout fires, and after 3 seconds
 * OnTimeout fires.
 */
using System.Collections;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class DropedItemView : MonoBehaviour
    {
        public UISprite 图标;
        public UILabel 名字;
        public UILabel 数量;
        public UIWidget 面板;

        private bool mStartTimer;
        private bool mShortTimeout = false;

        /// <summary>
        /// 战利品短时间展示的定义,在该时间后可以滚上去.
        /// </summary>
        public bool ShortTimeout
        {
            get
            {
                return mShortTimeout;
            }
        }

        /// <summary>
        /// Reads the item's image, name and quality colour from ItemLuaTable; a count of 5 displays
        /// as "X5".
        /// </summary>
        public void SetData(int itemID, int count)
        {
            ItemLuaTable.ValDesc val = ItemLuaTable.Inst[itemID];
            图标.spriteName = val.ImageName;
            名字.text = val.Name;
            名字.color = val.QualityColor;
            数量.text = "X" + count;
        }

        /// <summary>
        /// The flag makes repeated calls harmless, so the owner can call this on every add without
        /// restarting the timers.
        /// </summary>
        public void StartTimer()
        {
            if (mStartTimer)
            {
                return;
            }
            StartCoroutine(DoTimerShort());
            StartCoroutine(DoTimerLong());
            mStartTimer = true;
        }

        IEnumerator DoTimerShort()
        {
            yield return new WaitForSeconds(.8f);
            mShortTimeout = true;
            if (OnShortTimeout != null)
            {
                OnShortTimeout();
            }
        }
        
        IEnumerator DoTimerLong()
        {
            yield return new WaitForSeconds(3f);
            if (OnTimeout != null)
            {
                OnTimeout();
            }
        }

        public delegate void EventHandler();

        public event EventHandler OnTimeout;

        public event EventHandler OnShortTimeout;
    }
}
