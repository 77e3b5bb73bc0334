/*
 * Routes server combat data to the actors in the scene. FindActor resolves an actor ID by checking
 * the local player, then the player manager, then the monster manager. UpdateCharacterDynamicInfo
 * uses that lookup to copy HP and energy from a network message. HandleFightEvents walks a batch
 * of fight events in list order. It hands some events to hidden-weapon, scene or UI singletons
 * without looking up an actor, and sends the rest to the target actor's Do methods by event type.
 */
using System.Collections.Generic;

using Assets.Script.Shared;
using Assets.Script.UIView.Intro;
using Assets.Script.Controllers;
using Assets.Script.Network.Messages;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.Objects.Movables;
using Assets.Script.UIView.Main;


namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// Holds no state of its own; every lookup goes through singleton managers and
    /// LocalPlayer.Inst, which is read unconditionally at the start of each search.
    /// </summary>
    public static class CharaActorManager
    {
        /// <summary>
        /// Returns the first actor whose ID matches, or null. Because the local player is tested
        /// first, an ID shared with a teammate or a monster resolves to the local player, and a
        /// teammate likewise shadows a monster.
        /// </summary>
        public static IActor FindActor(string id)
        {
            // 查找顺序
            // 1 玩家自己
            if ( id == LocalPlayer.Inst.ActorID )
            {
                return LocalPlayer.Inst;
            }

            // 2 队友
            Player player = AutoSingleT<PlayerManager>.Inst.FindPlayer(id);
            if (null != player)
            {
                return player;
            }

            // 3 怪物
            Monster _m = AutoSingleT<MonsterManager>.Inst.FindMonster(id);
            if (null != _m)
            {
                return _m;
            }

            // 未找到
            return null;
        }

        /// <summary>
        /// 角色动态信息更新(更新角色的血量和气力)
        /// 部分信息有其他的事件处理
        /// </summary>
        /// <param name="m"></param>
        public static void UpdateCharacterDynamicInfo(IS2C_Msg m)
        {
            S2C_UpdateCharacterDynamicInfo message = m as S2C_UpdateCharacterDynamicInfo;

            // The update is dropped silently when no actor has this ID.
            IActor actor = FindActor(message.ActorID);
            if (null != actor)
            {
                actor.BaseInfo.HP = message.HP;
                // The message's Energy value is what the actor stores as MP.
                actor.BaseInfo.MP = message.Energy;
            }
        }

        /// <summary>
        /// Each event passes through up to three stages: special events that are handed off and
        /// skipped, recording steps that still fall through, and finally actor lookup with dispatch
        /// by type.
        /// </summary>
        public static void HandleFightEvents(List<IFightEvent> fes)
        {
            // 处理战斗事件
            for (int i = 0; i < fes.Count; i++)
            {
                IFightEvent fe = fes[i];

                #region 特殊事件处理 不查找操作类
                // Hidden-weapon release, hidden-weapon disappearance and countdown events never
                // reach the actor lookup; each is handed off and the loop moves to the next event.
                if (fe.eType == 战斗事件.发暗器)   //发暗器事件
                {
                    AutoSingleT<HideWeaponManager>.Inst.OnHWRelease(fe as HWReleaseEvent);
                    continue;
                }

                if (fe.eType == 战斗事件.暗器消失) //暗器击中消失事件
                {
                    InSceneLogicModel.Inst.OnHWDisappeared(fe as HWDisappearEvent);
                    continue;
                }

                if (fe.eType == 战斗事件.倒计时事件) //倒计时事件
                {
                    FightTimerEvent fte = fe as FightTimerEvent;
                    // The countdown is shown only if the fighting view exists; otherwise the event
                    // is dropped.
                    if (null != FightingMainView.Inst)
                    {
                        FightingMainView.Inst.OnEventTimer(fte.msg, fte.countTime);
                    }
                    continue;
                }
                #endregion

                #region 单纯积累数值不产生表现
                // 积累输出
                if (fe.eType == 战斗事件.掉血)
                {
                    // A lost-HP event is used twice: here its damage is written onto the attacker,
                    // and further down the same event is dispatched to the victim found by its
                    // ActorID.
                    LostHPFightEvent lhe = fe as LostHPFightEvent;
                    var atker = FindActor(lhe.atkerID);
                    if (null != atker)
                    {
                        atker.BaseInfo.Damage = lhe.damage; // 伤害积累数量
                        // The combo counter is updated only when the attacker is the local player.
                        if (atker is LocalPlayer)
                        {
                            AutoSingleT<IntroTextManager>.Inst.SetCombo(lhe.combo);
                        }
                    }
                }
                // 记录BOSS为死亡状态
                if (fe.eType == 战斗事件.播放慢动作)
                {
                    // The slow-motion event marks the boss dead in the scene model, then still
                    // falls through to the actor lookup below.
                    if (null != InSceneLogicModel.Inst)
                    {
                        InSceneLogicModel.Inst.OnBossDeath();
                    }
                }
                #endregion

                // 查找操作目标
                IActor _actor = FindActor(fe.ActorID);
                // Both checks must pass; an actor that is not an ICharacter is treated like a
                // missing one.
                ICharacter _character = _actor as ICharacter;

                if (_actor == null || _character == null)
                {
                    // 物体拥有者不存在，那么处理物体掉落事件
                    if (fe.eType == 战斗事件.获得道具)
                    {
                        // With no owner found, a dropped item under single-player settlement is
                        // credited to the local player. Every other event without a valid actor is
                        // skipped.
                        if (SharedCopyScenesInfo.结算类型 == 副本结算类型.单人)
                        {
                            InSceneLogicModel.Inst.AddDropedItem(LocalPlayer.Inst, fe as ItemGottaFightEvent);
                        }
                        else if (SharedCopyScenesInfo.结算类型 == 副本结算类型.多人)
                        {

                        }
                    }
                    continue;
                }

                // 判断玩家这边接收到的战斗事件数据是否要等待 只有玩家需要等待
                if (_actor is LocalPlayer)
                {
                    LocalPlayer local = _actor as LocalPlayer;
                    if (null != local)
                    {
                        switch (fe.eType)
                        {
                            case 战斗事件.击退:
                            case 战斗事件.击飞:
                            case 战斗事件.射线拉回:
                            case 战斗事件.射线击飞:
                            case 战斗事件.生物死亡:
                                // 技能命中事件已出现，且技能操作结果未到来，需要等待技能发送结果
                                if(local.SkillResultWaitting)
                                {
                                    local.AddFightEvent(fe);
                                    continue;
                                }
                                break;
                        }
                        
                    }
                    
                }

                // 依据类型逻辑
                switch (fe.eType)
                {
                    #region 去处理战斗事件信息的主要原因
                    case 战斗事件.进击:
                        break;
                    case 战斗事件.击退: // 角色击退
                        BeMoveFightEvent bc_move = fe as BeMoveFightEvent;
                        // Knockback passes zero vertical and rotation speed, and the free timer
                        // fills both timer parameters.
                        _actor.DoBeAttacked(bc_move.Position, bc_move.HSpeed, 0, bc_move.FreeTimer, bc_move.FreeTimer, 0f, false);
                        break;
                    case 战斗事件.击飞: //角色击飞
                        BeClobberFightEvent bc_clb = fe as BeClobberFightEvent;
                        _actor.DoBeClobberd(bc_clb.Position, bc_clb.HSpeed, bc_clb.VSpeed, bc_clb.FreeTimer);
                        if (_actor is Monster)
                        {
                            // The launch combo is displayed only when the launched actor is a
                            // monster.
                            AutoSingleT<IntroTextManager>.Inst.SetClobber(_actor.ActorID, bc_clb.comboFly);
                        }
                        LocalPlayer _lp = LocalPlayer.Inst;
                        // The launch is recorded on the local player whenever it was the attacker,
                        // whoever the target is.
                        if (bc_clb.atkerID == _lp.ActorID)
                        {
                            _lp.OnRecordClobber(bc_clb.clobber);
                        }
                        break;
                    case 战斗事件.射线拉回: // 射线拉回
                        RayDragBackFightEvent bc_ray_back = fe as RayDragBackFightEvent;
                        _actor.DoBeAttacked(bc_ray_back.Position, bc_ray_back.HSpeed, bc_ray_back.VHSpeed, bc_ray_back.FreeTimer, bc_ray_back.FreeTimer, 0f, false);
                        break;
                    case 战斗事件.射线击飞: // 射线击飞角色
                        RayBeClobberFightEvent bc_ray_clb = fe as RayBeClobberFightEvent;
                        // Unlike ray drag-back, the ray launch passes its rotation speed and true
                        // as the last argument.
                        _actor.DoBeAttacked(bc_ray_clb.Position, bc_ray_clb.HSpeed, bc_ray_clb.VHSpeed, bc_ray_clb.FreeTimer, bc_ray_clb.FreeTimer, bc_ray_clb.RSpeed, true);
                        break;
                    case 战斗事件.掉血: // 掉血
                        LostHPFightEvent lv_lhfe = fe as LostHPFightEvent;
                        // Integer flags become booleans by comparing with 1, so any other value
                        // counts as false.
                        _actor.DoBeAttackChangedHP(lv_lhfe.fatal == 1, lv_lhfe.crit == 1, false,
                            lv_lhfe.changedHp, lv_lhfe.nowHp, false, lv_lhfe.atkerID,
                            lv_lhfe.water, lv_lhfe.fire, lv_lhfe.thund,
                            lv_lhfe.skillId, lv_lhfe.hwId,
                            lv_lhfe.buffId, lv_lhfe.isRej == 1);
                        break;
                    case 战斗事件.闪避: // 闪避了
                        _actor.DoDodgedAttack();
                        break;
                    case 战斗事件.回血: // 回血
                        AddHPFightEvent lv_ahfe = fe as AddHPFightEvent;
                        // Healing reuses the HP method with the heal flag set, an empty attacker
                        // and zero elemental, skill and hidden-weapon values. suckBlood takes the
                        // slot that is always false for damage.
                        _actor.DoBeAttackChangedHP(lv_ahfe.fatal == 1, lv_ahfe.crit == 1, lv_ahfe.suckBlood == 1,
                            lv_ahfe.changedHp, lv_ahfe.nowHp, true, string.Empty, 0, 0, 0, 0, 0, lv_ahfe.buffId, false);
                        break;
                    case 战斗事件.增加buff:
                        AddBuffFightEvent lv_abfe = fe as AddBuffFightEvent;
                        // The delay is multiplied by 0.001 before being passed, so a delay of 1500
                        // becomes 1.5f; the time value is passed unscaled.
                        _actor.DoBufferChanged(lv_abfe.buffId, true, (float)(lv_abfe.delay * 0.001), lv_abfe.time);
                        break;
                    case 战斗事件.移除buff:
                        RemoveBuffFightEvent lv_rbfe = fe as RemoveBuffFightEvent;
                        // Removal passes zero for both delay and time.
                        _actor.DoBufferChanged(lv_rbfe.buffId, false, 0, 0);
                        break;
                    case 战斗事件.移动速度变化:
                        ChangeMoveSpeedFightEvent lv_cmsfe = fe as ChangeMoveSpeedFightEvent;
                        _actor.DoChangedMoveSpeed(lv_cmsfe.HSpeed);
                        break;
                    case 战斗事件.生命变化:
                        ChangeHpFightEvent lv_cghe = fe as ChangeHpFightEvent;
                        _actor.DoChangedHP(lv_cghe.hp, lv_cghe.maxHp);
                        break;
                    case 战斗事件.气力变化:
                        ChangeMpFightEvent lv_cmffe = fe as ChangeMpFightEvent;
                        _actor.DoChangedMP(lv_cmffe.eng, lv_cmffe.maxEng);
                        break;
                    // ------------------------- 物体事件 --------------------
                    case 战斗事件.获得道具: // 角色获得道具
                        if (SharedCopyScenesInfo.结算类型 == 副本结算类型.单人)
                        {
                            // The owner was found here, yet the item is still credited to the
                            // local player rather than to that actor.
                            InSceneLogicModel.Inst.AddDropedItem(LocalPlayer.Inst, fe as ItemGottaFightEvent);
                        }
                        else if (SharedCopyScenesInfo.结算类型 == 副本结算类型.多人)
                        {
                            
                        }
                        break;
                    // ------------------------- 角色事件 --------------------
                    case 战斗事件.生物死亡: // 角色死亡
                        DeathFightEvent lv_dfe = fe as DeathFightEvent;
                        // For the local player, this runs only if no skill result was pending;
                        // otherwise the event was queued above.
                        _actor.DoRealDeath(lv_dfe.times, lv_dfe.timer, lv_dfe.killer);
                        break;
                    case 战斗事件.变化飞行模式:
                        FlyingSwitchEvent lv_fse = fe as FlyingSwitchEvent;
                        _actor.DoSwitchFlying(lv_fse.mode == 1);
                        break;
                    case 战斗事件.飞行模式移动:
                        FlyingMoveEvent lv_fme = fe as FlyingMoveEvent;
                        _actor.DoFlyingMove(lv_fme.Pos, lv_fme.DstPos);
                        break;
                    case 战斗事件.飞行模式停止移动:
                        FlyingStopMoveEvent lv_fsme = fe as FlyingStopMoveEvent;
                        _actor.DoStopFlyingMove(lv_fsme.Pos);
                        break;
                    case 战斗事件.瞬移:
                        GotoPointEvent lv_gpe = fe as GotoPointEvent;
                        _actor.DoGotoPoint(lv_gpe.Pos);
                        break;
                    case 战斗事件.升级:
                        // Level-up needs an H2DCharacterController on the actor's controller.
                        // Without one, the stored level is left unchanged.
                        H2DCharacterController _controller = _actor.Controller.GetComponent<H2DCharacterController>();
                        if (null == _controller)
                        {
                            break;
                        }
                        FightLvupEvent lv_flvfe = fe as FightLvupEvent;
                        // The coroutine receives the old level before BaseInfo.Lv is overwritten,
                        // so these two steps must stay in this order.
                        _controller.StartCoroutine(_controller.DoLevelUp(_actor.BaseInfo.Lv, lv_flvfe.level));
                        _actor.BaseInfo.Lv = lv_flvfe.level;
                        break;
                    case 战斗事件.怪物出生点消失: //动态生成的怪物消失
                        // A vanished spawn-point monster needs no handling here.
                        break;
                    case 战斗事件.复活:
                        _actor.OnRelife();
                        break;
                    default:
                        UnDefineEventBase edeath = fe as UnDefineEventBase;
                        // Event types without a case are only logged.
                        UnityEngine.Debug.Log("未知的战斗事件ID：" + edeath.eType.ToString());
                        break;
                    #endregion
                }
            }
        }
    }
}
