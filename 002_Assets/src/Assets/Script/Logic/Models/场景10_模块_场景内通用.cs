/*
 * Runs the shared logic of an in-game map scene. It subscribes to scene, movement, combat, stat,
 * chat, inventory, task, skill and dungeon messages, and applies those it handles to the local
 * player, the player and monster managers, and the actor lookup. When scene resources finish
 * loading, it opens the fighting or non-fighting main UI according to the map type and ties the
 * main camera's bounds to colliders found by name. It then places the local player at a fixed
 * start point when offline and builds its controller. Activation toggles the UI camera and the
 * local controller together, and destruction removes every spawned actor and resets the shared
 * scene state.
 */
using System;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Logic.ViewModels;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIHlp;
using Assets.Script.Controllers;
using Assets.Script.Text;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 场景10：基础场景类
    /// </summary>
	public class 场景10_模块_场景内通用:LogicToScenePageAdditiveModle<场景10_模块_场景内通用>
	{
        public Rect[] 地面阻挡层;
        /// <summary>
        /// 地图层
        /// </summary>
        public GameObject 场景地图;
        public GameObject 主界面UI;
        public SceneTransPoint[] 关卡传送阵;

        protected override bool InitImpl()
        {
            CanRecvMessageList = new 接收消息类型[] {
                接收消息类型.切换场景,
                接收消息类型.进入场景,
                接收消息类型.离开场景,
                
                接收消息类型.生物移动,
                接收消息类型.生物跳跃,
                接收消息类型.生物攻击,

                接收消息类型.更新实时数值,
                接收消息类型.更新消耗性数值,
                接收消息类型.更新战斗属性,

                接收消息类型.强制拉回,
                接收消息类型.生物寻路,
                接收消息类型.战斗事件,
                接收消息类型.接收聊天,

                接收消息类型.刷新背包,
                接收消息类型.刷新任务信息,
                接收消息类型.新手引导步骤,

                接收消息类型.更新技能信息,

                接收消息类型.副本进度信息,
                接收消息类型.查看副本房间列表,
                接收消息类型.进入副本房间,
                接收消息类型.离开副本房间,
                接收消息类型.邀请进房间,
                接收消息类型.通关后显示传送阵,

                接收消息类型.提示信息,
            };

            // Registers the local player as in the scene at start; OnResFinderLoadOvered calls
            // this again once resources are loaded.
            LocalPlayer.Inst.EnterScene();
            return true;
        }

        protected override void OnResFinderLoadOvered()
        {
            // The map type from Map2DDataViewModel decides which main UI is loaded; any type other
            // than 非战斗场景 gets the fighting UI.
            if (SingletonMBT<Map2DDataViewModel>.Inst.类型 == 场景类型.非战斗场景)
            {
                SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面, null);
            }
            else
            {
                SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面,null);
            }

            LocalPlayer.Inst.EnterScene();

            //获取到镜头
            GameObject camera = GameObject.Find(AutoSingleT<SharedGlobalParams>.Inst.MainCameraPublicName);
            H2DCameraBoundsController mainCamera=camera.GetComponent<H2DCameraBoundsController>();
            //查找地图边界
            Collider[] bounds=(Collider[])UnityEngine.Object.FindObjectsOfType(typeof(Collider));
            // Each collider's name is compared with the four configured bound names. A side with
            // no matching collider keeps whatever bound the camera already had, and with duplicate
            // names the last collider found wins.
            foreach (Collider col in bounds)
            {
                if (col.name == AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsLeftName)
                    mainCamera.摄像机锁定左边界 = col;
                else if (col.name == AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsTopName)
                    mainCamera.摄像机锁定上边界 = col; 
                else if (col.name == AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsRightName)
                    mainCamera.摄像机锁定右边界 = col; 
                else if (col.name == AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsBottomName)
                    mainCamera.摄像机锁定下边界 = col;
            }

            if (!AutoSingleT<TcpIPNetwork>.Inst.Connected)
            {
                //如果当前是单机版本，自动赋值创建新角色时的座标
                LocalPlayer.Inst.BaseInfo.X = 200;
                LocalPlayer.Inst.BaseInfo.Y = 1200;
            }

            // The controller is built last, so it uses the offline position set above or the one
            // copied earlier from a change-scene message.
            LocalPlayer.Inst.BuildController();
        }

        public override void ActiveLogic()
        {
            // Turns on both the NGUI event camera and its Unity Camera, so the main UI renders and
            // takes input, then shows the local player's controller. DeActiveLogic reverses
            // exactly these three steps.
            UICamera uICamera = 主界面UI.GetComponentInChildren<UICamera>();
            uICamera.enabled = true;
            uICamera.GetComponent<Camera>().enabled = true;
            LocalPlayer.Inst.Controller.SetActive(true);
        }

        public override void DeActiveLogic()
        {
            UICamera uICamera = 主界面UI.GetComponentInChildren<UICamera>();
            uICamera.enabled = false;
            uICamera.GetComponent<Camera>().enabled = false;
            LocalPlayer.Inst.Controller.SetActive(false);
        }

        public void BackToLoginScene(bool disconnect)
        {
            // The connection is closed only when asked, so a caller can return to the login scene
            // and keep the socket open.
            if (disconnect)
                AutoSingleT<TcpIPNetwork>.Inst.Close(true);
            ChangeScene(SceneLuaTable.Inst[(int)场景枚举.登陆游戏].Name,false);
            LocalPlayer.Inst.DoDestroy();
        }

        protected override void DestroydImpl()
        {
            // Clears every remote player and monster, the local controller, and the shared scene
            // page and top logic, so no actors or stale scene references outlive this scene.
            AutoSingleT<MonsterManager>.Inst.RemoveAllMonster();
            AutoSingleT<PlayerManager>.Inst.RemoveAllPlayer();
            LocalPlayer.Inst.DestoryController();

            SharedScenesInfo.LoadScenePageName = string.Empty;
            SharedScenesInfo.CurrentTopLogic = null;
        }

        protected override bool HandlePromptError(S2CPromptMode mode, string hints)
        {
            // The base handling always runs, and chat-box prompts are also added to the chat as
            // system messages. The prompt is reported as handled whatever the mode.
            base.HandlePromptError(mode, hints);
            if (mode == S2CPromptMode.MSGBOX_聊天框)
            {
                AutoSingleT<SharedChatMessages>.Inst.AddSystemMessage(hints);
            }

            return true;
        }

        protected override bool HandleMsgImpl(IS2C_Msg msg)
        {
            // Each handled case returns true. Message types not listed here, including several
            // subscribed in InitImpl such as chat and room messages, fall to the end and return
            // false.
            switch ((接收消息类型)msg.MessageID)
            {
                case 接收消息类型.切换场景:
                    {
                        // Copies the scene, instance, line, position, health and state from the
                        // server into the local player, then switches to the loading scene, which
                        // reads InSceneID to pick the map.
                        LocalPlayer player = LocalPlayer.Inst;
                        S2C_ChangeScene s2cMsg = msg as S2C_ChangeScene;
                        player.InSceneID = s2cMsg.InSceneID;
                        player.InCopySceneID = s2cMsg.InInstID;
                        player.InLineID = s2cMsg.InLineID;
                        player.BaseInfo.X = s2cMsg.PosX;
                        player.BaseInfo.Y = s2cMsg.PosY;
                        player.BaseInfo.HP = s2cMsg.HP;
                        player.BaseInfo.MaxHP = s2cMsg.MaxHP;
                        player.BaseInfo.Death = s2cMsg.Death;
                        player.BaseInfo.Flying = s2cMsg.Flying;
                        ChangeScene(SceneLuaTable.Inst[(int)场景枚举.场景加载].Name,false);
                    }
                    return true;
                case 接收消息类型.进入场景:
                    {
                        S2C_CharacterEnterScene s2cMsg = msg as S2C_CharacterEnterScene;

                        LocalPlayer player = LocalPlayer.Inst;
                        if (s2cMsg.Players != null)
                        {
                            for (int i = 0; i < s2cMsg.Players.Length; i++)
                            {
                                BaseCharacterInfo chara = s2cMsg.Players[i];
                                // The entry with the local actor id replaces the local player's
                                // info instead of spawning a copy. Of the remaining entries,
                                // EnemyID 0 marks another player and any other value a monster.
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

                        // NewPlayer and NewMonster are called with false, and each manager's
                        // AttachNoActiveObjects runs once after the whole list is processed.
                        AutoSingleT<PlayerManager>.Inst.AttachNoActiveObjects();
                        AutoSingleT<MonsterManager>.Inst.AttachNoActiveObjects();
                    }
                    return true;
                case 接收消息类型.离开场景:
                    {
                        S2C_CharacterLeaveScene s2cMsg = msg as S2C_CharacterLeaveScene;
                        // The id is removed from both managers because the message does not say
                        // whether it belongs to a player or a monster.
                        AutoSingleT<PlayerManager>.Inst.RemovePlayer(s2cMsg.actorId);
                        AutoSingleT<MonsterManager>.Inst.RemoveMonster(s2cMsg.actorId);

                        AutoSingleT<PlayerManager>.Inst.AttachNoActiveObjects();
                        AutoSingleT<MonsterManager>.Inst.AttachNoActiveObjects();
                    }
                    return true;
                case 接收消息类型.生物移动:
                    {
                        S2C_CharacterMove s2cMsg = msg as S2C_CharacterMove;
                        IActor actor = CharaActorManager.FindActor(s2cMsg.ActorID);
                        if (actor != null)
                        {
                            // Snaps the actor to the server position and vertical speed first, so
                            // the move action starts from that point.
                            actor.DoForceFixedPos(s2cMsg.Position, s2cMsg.VerticalSpeed);
                            actor.DoMoveAction(s2cMsg.MoveDir, s2cMsg.Position);
                        }
                    }
                    return true;
                case 接收消息类型.生物跳跃:
                    {
                        S2C_CharacterJump s2cMsg = msg as S2C_CharacterJump;
                        IActor actor = CharaActorManager.FindActor(s2cMsg.ActorID);
                        if (actor != null)
                        {
                            actor.DoForceFixedPos(s2cMsg.Position);
                            actor.DoJumpAction(s2cMsg.Position, s2cMsg.SecondJump);
                        }
                    }
                    return true;
                case 接收消息类型.生物攻击:
                    {
                        S2C_CharacterAttack s2cMsg = msg as S2C_CharacterAttack;
                        IActor actor = CharaActorManager.FindActor(s2cMsg.ActorID);
                        if (actor != null)
                        {
                            // When the actor's controller has an H2DLocalPlayerController, its
                            // DropedWaitSkillTimer is reset. Unless IsNowSkill_PIG_1000KG is set,
                            // the break then leaves the switch, so DoAttackAction is skipped and
                            // the method returns false. Actors without that component always
                            // replay the attack.
                            H2DLocalPlayerController localController=actor.Controller.GetComponent<H2DLocalPlayerController>();
                            if (null != localController)
                            {
                                localController.DropedWaitSkillTimer = 0;
                                if (!localController.IsNowSkill_PIG_1000KG)
                                    break;
                            }
                            actor.DoAttackAction(s2cMsg.SkillID, s2cMsg.SkillLv, s2cMsg.IsFaceRight, s2cMsg.IsNormalAttack);
                        }
                    }
                    return true;
                case 接收消息类型.强制拉回:
                    {
                        S2C_ForceFixedPos s2cMsg = (msg as S2C_ForceFixedPos);
                        // Pull-backs apply only to the local player, passing true as the third
                        // argument.
                        LocalPlayer.Inst.DoForceFixedPos(s2cMsg.Position, s2cMsg.VerticalSpeed, true);
                    }
                    return true;

                case 接收消息类型.生物寻路:
                    {
                        S2C_MoveToPoint s2cMsg = msg as S2C_MoveToPoint;
                        IActor chara = CharaActorManager.FindActor(s2cMsg.actorId);
                        Monster monster = chara as Monster;
                        // Only monsters follow server paths; an id that is missing or belongs to a
                        // non-monster actor is logged as an error and ignored.
                        if (monster != null)
                        {
                            monster.DoMoveToPoint(s2cMsg.Points);
                        }
                        else
                        {
                            Debug.LogError(string.Format("寻路是没有找到怪物[{0}", s2cMsg.actorId));
                        }
                    }
                    return true;
                    
                case 接收消息类型.更新实时数值:
                    {
                        CharaActorManager.UpdateCharacterDynamicInfo(msg);
                    }
                    return true;
                case 接收消息类型.更新消耗性数值:
                    {
                        S2C_UpdatePlayerConsumeInfo info = (msg as S2C_UpdatePlayerConsumeInfo);
                        // Consume and combat updates replace the local player's whole info object
                        // rather than merging individual fields.
                        LocalPlayer.Inst.ConsumeInfo = info.ConsumeInfo;
                    }
                    return true;
                case 接收消息类型.更新战斗属性:
                    {
                        S2C_UpdatePlayerCombatInfo info = (msg as S2C_UpdatePlayerCombatInfo);
                        LocalPlayer.Inst.CombatInfo = info.CombatInfo;
                    }
                    return true;
                case 接收消息类型.战斗事件:
                    {
                        S2C_FightingEvent info = (msg as S2C_FightingEvent);
                        //新的伤害逻辑
                        CharaActorManager.HandleFightEvents(info.Infos);
                    }
                    return true;
                case 接收消息类型.通关后显示传送阵:
                    {
                        // Activates every assigned portal; with none assigned, nothing happens.
                        if (关卡传送阵 != null && 关卡传送阵.Length>0)
                        {
                            for (int i = 0; i < 关卡传送阵.Length; i++)
                            {
                                关卡传送阵[i].gameObject.SetActive(true);
                            }
                        }
                        
                    }
                    return true;
                // Backpack and dungeon-progress messages are accepted as handled with no action
                // here.
                case 接收消息类型.刷新背包:
                    return true;
                case 接收消息类型.更新技能信息:
                    {
                        SkillBtnAction.OnUpdateSkillList();
                    }
                    return true;

                case 接收消息类型.副本进度信息:
                    return true;
                    
                default:break;
            }
            return false;
        }

    }
}
