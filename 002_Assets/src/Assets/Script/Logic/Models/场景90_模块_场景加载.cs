/*
 * Shows the loading screen while the target map loads asynchronously. Initialization sizes the
 * progress bar to a share of the screen width, resets its label and moving sprite, and picks the
 * map name from the scene table by the local player's InSceneID, failing if no name exists. Each
 * frame maps the async progress onto the bar so it fills over at least 载入最小时长 seconds, and the
 * fade-out is held back until that time has passed. Enter and leave scene messages that arrive
 * during loading register or remove actors.
 */
using System;
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 场景90,特定场景,场景加载类
    /// </summary>
    class 场景90_模块_场景加载:LogicAsyncSceneModle<场景90_模块_场景加载>
    {
        public UIPanel 顶层面板;
        public float 载入最小时长=3;
        /// <summary>
        /// Fraction of the display width used by the bar; 0.6 on a 1920-pixel render width gives
        /// 1152.
        /// </summary>
        public float 进度条显示比例=0.6f;
        float mTimer;
        UISlider mProgress;
        UILabel mProgText;
        UISprite mBackground;
        UISprite mValueSprite;
        UISpriteAnimation mAnimation;

        protected override bool InitImpl()
        {
            LocalPlayer.Inst.Loading();

            mProgress=UnityEngine.Object.FindObjectOfType<UISlider>();
            mProgText=UnityEngine.Object.FindObjectOfType<UILabel>();

            // For example, a 1920-pixel width gives 1152, the panel moves to x = -576, and the
            // label is later placed at x = +576.
            float width=Display.main.renderingWidth*进度条显示比例;
            Vector3 localPos=顶层面板.transform.localPosition;
            localPos.x = -width / 2;
            顶层面板.transform.localPosition=localPos;

            // Takes the slider's first child as the background and its second as the fill. The gap
            // between their widths is kept, so a 100/90 pair resized to 1152 gives a fill of 1142.
            mBackground = mProgress.transform.GetChild(0).GetComponent<UISprite>();
            mValueSprite = mProgress.transform.GetChild(1).GetComponent<UISprite>();
            float offset=mBackground.width - mValueSprite.width;
            mBackground.width = (int)width;
            mBackground.height = (int)AutoSingleT<SharedGlobalParams>.Inst.LoadingPanelHeight;
            mValueSprite.width = (int)(width - offset);

            mAnimation = UnityEngine.Object.FindObjectOfType<UISpriteAnimation>();

            localPos = mProgText.transform.localPosition;
            localPos.x = width/2;
            mProgText.transform.localPosition = localPos;

            mProgText.text = string.Format("载入中({0}%)",0.0f.ToString("00.00"));

            //初始化时就让它显示在最左边
            localPos = mAnimation.transform.localPosition;
            localPos.x = 0f;
            mAnimation.transform.localPosition = localPos;

            // OnValueChange runs whenever the slider value changes and updates the label and the
            // animation's position.
            EventDelegate.Add(mProgress.onChange, OnValueChange);

            mTimer = 0;

            // Initialization fails when the scene id copied from the change-scene message has no
            // table entry or an empty name, so 异步加载场景 is not set.
            LuaSupport.LuaDataTable.SceneLuaTable.ValDesc info = LuaSupport.LuaDataTable.SceneLuaTable.Inst[LocalPlayer.Inst.InSceneID];
            if (info != null && info.Name != null && info.Name.Length > 0)
            {
                异步加载场景 = info.Name;
            }
            else
            {
                Debug.Log(string.Format("找不到服务器发回的场景ID{0}对应的场景", LocalPlayer.Inst.InSceneID));
                return false;
            }

            return true;
        }

        protected override bool HandleMsgImpl(IS2C_Msg msg)
        {
            switch ((接收消息类型)msg.MessageID)
            {
                case 接收消息类型.进入场景:
                    {
                        S2C_CharacterEnterScene s2cMsg = msg as S2C_CharacterEnterScene;
                        // Registers actors that arrive during loading the same way the in-scene
                        // logic does, but does not call AttachNoActiveObjects.
                        if (s2cMsg.Players != null)
                        {
                            LocalPlayer player=LocalPlayer.Inst;
                            for (int i = 0; i < s2cMsg.Players.Length; i++)
                            {
                                BaseCharacterInfo chara = s2cMsg.Players[i];
                                if (chara.actorId == player.BaseInfo.actorId)
                                {
                                    player.BaseInfo = chara;
                                    continue;
                                }
                                if (chara.EnemyID == 0)
                                {
                                    AutoSingleT<PlayerManager>.Inst.NewPlayer(chara.actorId, chara, false);
                                }
                                else
                                {
                                    AutoSingleT<MonsterManager>.Inst.NewMonster(chara.actorId, chara, false);
                                }
                            }
                        }
                    }
                    return true;
                case 接收消息类型.离开场景:
                    {
                        PlayerManager.HandlePlayerLeaveSceneMsg(msg as S2C_CharacterLeaveScene);
                        MonsterManager.HandleMonsterLeaveSceneMsg(msg as S2C_CharacterLeaveScene);
                    }
                    return true;
            }
            return false;
        }

        void OnValueChange()
        {
            // The label shows the value as a percentage with two decimals, so 0.4567 becomes
            // 45.67, and it switches to the finished text once the value reaches 1.
            if (mProgress.value >= 1.0f)
                mProgText.text = "载入完成";
            else
                mProgText.text = string.Format("载入中({0}%)", (mProgress.value*100.0f).ToString("00.00"));

            Vector3 localPos = mAnimation.transform.localPosition;
            localPos.x = mValueSprite.width;
            mAnimation.transform.localPosition = localPos;
        }

        protected override void DoFadeOut()
        {
            // Fading out is refused until mTimer reaches 载入最小时长, so a fast load still shows this
            // screen for at least that long.
            if (mTimer < 载入最小时长)
                return;
            base.DoFadeOut();
        }

        public override void UpdateImpl()
        {
            // mTimer advances only while below the minimum, so it stops just past 载入最小时长.
            if (mSceneAsuncOpt != null && mTimer < 载入最小时长)
            {
                // Unity's async progress stays at 0.9 until scene activation is allowed, so 0.9
                // counts as loaded. The rest of the bar then fills in proportion to elapsed time:
                // progress 0.9 at 1.5 s of 3 s shows 0.9 + 0.1 × 0.5 = 0.95.
                if (mSceneAsuncOpt.isDone || mSceneAsuncOpt.progress>=0.9f)
                {
                    if (mTimer >= 载入最小时长)//到时间了就让它走完
                    {
                        mBeginFadeOutMask = true;
                        mProgress.value = 1.0f;
                    }
                    else
                        mProgress.value = mSceneAsuncOpt.progress + (1.0f-mSceneAsuncOpt.progress) * (mTimer/载入最小时长);
                }
                else
                    mProgress.value=mSceneAsuncOpt.progress;
                mTimer += Time.deltaTime;
            }
        }
    }
}
