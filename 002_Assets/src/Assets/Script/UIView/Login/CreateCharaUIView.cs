/*
 * Character creation screen. Init sizes the background to the viewport, reuses the login texture
 * from LoadingSceneUIView.LoginUsedTextureList or loads it, and adds press listeners to the class
 * toggles to play the intro tweens. Fade-in waits until the background is applied, then selects a
 * random class and a random name. A toggle change sets mSelJob from the toggle's index and shows
 * the matching model and intro, and OnCreateChara passes the name, job and login info to
 * LoginLogicModel.
 */
using System;
using Assets.Script.Logic.Models;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIHlp;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using System.Security.Cryptography;
using Assets.Script.Objects;

namespace Assets.Script.UIView.Login
{
    public class CreateCharaUIView : UISingleViewFadePanel<CreateCharaUIView>
    {
        public UIInput 名字输入框;

        public UIWidget 背景图;

        public UIToggle[] 角色;

        public GameObject[] 角色形象;

        public GameObject[] 角色介绍;

        public TweenAlpha[] 角色简介;

        public string 背景图文件名 = "LoginBackground.jpg";

        public 职业类型 mSelJob = 职业类型.max;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            背景图.width = (int)NGUI2DRootPanel.UIViewPortSize.x;
            背景图.height = (int)NGUI2DRootPanel.UIViewPortSize.y;
            if (LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                OnImageLoaded(LoadingSceneUIView.LoginUsedTextureList[背景图文件名]);
            }
            else
            {
                UIResourceManager.LoadTexture(背景图文件名, OnImageLoaded);
            }
            for (int i = 0; i < 角色.Length; i++)
            {
                UIEventListener uil = 角色[i].GetComponent<UIEventListener>();
                uil.onPress += OnCharaPressed;
            }
            for (int i = 0; i < 角色简介.Length; i++)
            {
                角色简介[i].gameObject.SetActive(false);
            }
            return true;
        }

        /// <summary>
        /// The texture is added to the shared cache only if it is absent, so later views reuse it;
        /// the loading screen releases it after its fade-in. Returns false if the widget is already
        /// gone.
        /// </summary>
        bool OnImageLoaded(Texture tex)
        {
            if (null == 背景图)
            {
                return false;
            }
            if (!LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                LoadingSceneUIView.LoginUsedTextureList.Add(背景图文件名, tex);
            }
            背景图.mainTexture = tex;
            背景图.alpha = 1;
            背景图.enabled = true;
            return true;
        }

        /// <summary>
        /// Fade-in is held back until the texture is applied. The random index 0 to 2 requires at
        /// least three toggles in 角色.
        /// </summary>
        protected override bool CheckCanFadeIn()
        {
            if (!背景图.enabled)
            {
                return false;
            }
            int rnd = UnityEngine.Random.Range(0, 3);
            角色[rnd].value = true;
            名字输入框.value = PlayerNameLuaTable.Inst.RandomName;
            return base.CheckCanFadeIn();
        }

        /// <summary>
        /// Pressing plays the intro tween in reverse and releasing plays it forward, each time from
        /// the start. 角色简介 is indexed in parallel with 角色.
        /// </summary>
        void OnCharaPressed(GameObject go, bool state)
        {
            for (int i = 0; i < 角色.Length; i++)
            {
                if (角色[i].gameObject == go)
                {
                    角色简介[i].gameObject.SetActive(true);
                    if (state)
                    {
                        角色简介[i].ResetToBeginning();
                        角色简介[i].enabled = true;
                        角色简介[i].PlayReverse();
                    }
                    else
                    {
                        角色简介[i].ResetToBeginning();
                        角色简介[i].enabled = true;
                        角色简介[i].PlayForward();
                    }
                }
            }
        }

        void OnRandomName()
        {
            名字输入框.value = PlayerNameLuaTable.Inst.RandomName;
        }

        void OnBack()
        {
            LoginLogicModel.Inst.ChangeState(LoginLogicModel.状态类型.选服);
        }

        public void OnChangeChara()
        {
            if (!UIToggle.current.value)
            {
                return;
            }
            // The index is cast to 职业类型, so the order of 角色, 角色形象 and 角色介绍 must match the enum
            // values.
            for (int i = 0; i < 角色.Length; i++)
            {
                if (角色[i] == UIToggle.current)
                {
                    mSelJob = (职业类型)i;
                    角色形象[i].SetActive(true);
                    角色介绍[i].SetActive(true);
                }
                else
                {
                    角色形象[i].SetActive(false);
                    角色介绍[i].SetActive(false);
                }
            }

        }

        void OnCreateChara()
        {
            LoginLogicModel.Inst.OnCreateChara(名字输入框.value, mSelJob, 
                SingletonT<SharedLoginGameKeys>.Inst.LoginInfo);
        }

        /// <summary>
        /// Destroys the material and the texture widget; the Texture itself stays in the shared
        /// cache.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (背景图 is UITexture)
            {
                UITexture uit = 背景图 as UITexture;
                Destroy(uit.material);
                Destroy(uit);
            }
        }
    }
}
