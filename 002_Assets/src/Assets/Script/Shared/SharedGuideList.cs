/*
 * Holds the guide types still pending for the player and the guide currently running.
 * OnReadGuideID merges the server's list in, RemoveGuide drops a finished guide and refreshes the
 * main view's guide button, and ProcessType tracks the active guide.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Main;

namespace Assets.Script.Shared
{
    class SharedGuideList : AutoSingleT<SharedGuideList>
    {
        List<GuideType> mGuideList = new List<GuideType>();

        public List<GuideType> GuideList
        {
            get { return mGuideList; }
        }

        GuideType mProcessType = GuideType.max;

        public GuideType ProcessType
        {
            get { return mProcessType; }
            set { mProcessType = value; }
        }

        /// <summary>
        /// Appends without clearing and skips types already present, so repeated reads merge rather
        /// than replace.
        /// </summary>
        public void OnReadGuideID(Stream s)
        {
            int count = 0;
            StreamUtils.Read(s, out count);

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int tt = -1;
                    StreamUtils.Read(s, out tt);
                    GuideType t = (GuideType)tt;
                    if (!mGuideList.Contains(t))
                    {
                        mGuideList.Add(t);
                    }
                }
            }
        }

        /// <summary>
        /// The button refresh runs only when a guide was actually removed and the main view
        /// instance exists.
        /// </summary>
        public void RemoveGuide(GuideType t)
        {
            if (mGuideList.Contains(t))
            {
                mGuideList.Remove(t);
                if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                {
                    UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateGuideBtn();
                }
            }
        }

        public void ClearGuideList()
        {
            mGuideList.Clear();
        }

        public void ProcessGuide(GuideType t)
        {
            mProcessType = t;
        }

        /// <summary>
        /// Resets the running guide to its initial max value; the sender is not used.
        /// </summary>
        public void DestroyEventHandler(UIBaseView sender)
        {
            mProcessType = GuideType.max;
        }
    }
}
