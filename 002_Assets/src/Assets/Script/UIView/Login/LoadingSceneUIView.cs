/*
 * Loading screen showing a random tip, a random background, and a progress bar with percent text
 * and a marker that follows the bar. Fade-in waits until the background is applied; once fade-in
 * finishes, textures cached for login screens are released and Loaded becomes true. OnOvered fills
 * the bar and ignores any later SetProgress, and teardown releases this screen's own background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.UIView.Loader;
using Assets.Script.LuaSupport.LuaDataTable;
using System.Security.Cryptography;
using Assets.Script.Network.TcpIP;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Objects;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Login
{
    public class LoadingSceneUIView : UISingleViewFadePanel<LoadingSceneUIView>
    {
        public UISlider 进度条;

        public UILabel 进度文本;

        public UIWidget 背景图;

        public UIWidget 进度面板;

        public UISprite 进度效果;

        public UILabel 小提示;

        public string[] 背景图文件 = new string[] { "Loading/01.jpg", "Loading/02.jpg" };

        /// <summary>
        /// Shared with CreateCharaUIView, which adds textures to it. Entries are removed only after
        /// the resource manager reports a successful removal.
        /// </summary>
        public static Dictionary<string, Texture> LoginUsedTextureList = new Dictionary<string, Texture>();

        string mUsedTexture = string.Empty;

        bool mLoadingOvered = false;

        bool mLoaded = false;

        public bool Loaded
        {
            get { return mLoaded; }
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            RootPanel.widgetsAreStatic = false;
            背景图.width = (int)NGUI2DRootPanel.UIViewPortSize.x;
            背景图.height = (int)NGUI2DRootPanel.UIViewPortSize.y;
            小提示.text = LoadingTipsLuaTable.Inst.RandomTips;
            SetProgress(0);
            int rnd = UnityEngine.Random.Range(0, 背景图文件.Length);
            mUsedTexture = 背景图文件[rnd];
            UIResourceManager.LoadTexture(mUsedTexture, OnImageLoaded);
            return true;
        }

        bool OnImageLoaded(Texture tex)
        {
            if (null == 背景图)
            {
                return false;
            }
            背景图.mainTexture = tex;
            背景图.alpha = 1;
            背景图.enabled = true;
            return true;
        }

        protected override bool CheckCanFadeIn()
        {
            if (!背景图.enabled)
            {
                return false;
            }
            return base.CheckCanFadeIn();
        }
        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn)
            {
                UIResourceManager rm = SingletonMBT<UIResourceManager>.Inst;
                List<string> releaseKeys = new List<string>();
                // Keys are gathered first and removed afterwards, because changing a Dictionary
                // while enumerating it throws.
                foreach (string key in LoginUsedTextureList.Keys)
                {
                    if (rm.RemoveTexture(key))
                    {
                        releaseKeys.Add(key);
                    }
                }
                for (int i = 0; i < releaseKeys.Count; i++)
                {
                    LoginUsedTextureList.Remove(releaseKeys[i]);
                }
                mLoaded = true;
            }
        }
        public void SetProgress(float prog)
        {
            if (mLoadingOvered)
            {
                return;
            }
            if (null != 进度条)
            {
                进度条.value = prog;
            }
            if (null != 进度文本)
            {
                // Example: 0.456 becomes 45.60, shown inside parentheses with a percent sign after
                // the 载入中 text.
                进度文本.text = string.Format("{0}({1}%)", SharedShowStrings.载入中, (prog * 100).ToString("00.00"));
            }

        }

        void LateUpdate()
        {
            if (null != 进度效果 && null != 进度面板)
            {
                // The marker's x position is the bar value times the panel width, minus 4.
                // Example: 0.5 with width 800 gives 396.
                float pos = 进度条.value * 进度面板.width;
                进度效果.transform.localPosition = new Vector3(pos - 4.0f, 0);
                进度效果.enabled = 进度面板.enabled;
            }
        }

        /// <summary>
        /// Coroutine that finishes after one frame. Setting mLoadingOvered freezes the bar at full.
        /// </summary>
        public IEnumerator OnOvered()
        {
            if (null != 进度条)
            {
                进度条.value = 1;
            }
            if (null != 进度文本)
            {
                进度文本.text = SharedShowStrings.载入完成.ToString();
            }
            mLoadingOvered = true;
            yield return 0;
        }

        protected override void DestroyImpl()
        {
            if (背景图 is UITexture)
            {
                UITexture uit = 背景图 as UITexture;
                Destroy(uit.material);
                Destroy(uit);
            }
            // The background picked in InitView is released from the resource manager, provided
            // the manager still exists.
            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
                SingletonMBT<UIResourceManager>.Inst.RemoveTexture(mUsedTexture);
            }
        }
    }
}
