/*
 * Decodes a server packet of combat events into a list of typed event objects, one per entry.
 * Builder reads a short count. For each entry it reads a byte event type and a string actor id,
 * then only the fields that type carries, in a fixed order. Entries carry no length or field tags,
 * so every read must match the server's layout exactly. A wrong or missing read shifts all later
 * entries. One case also changes shared scene state while the packet is still being decoded.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;
using 逻辑 = Assets.Script.Network.Messages;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// s->c 响应战斗事件的回复
	/// </summary>
	internal class S2C_FightingEvent : IS2C_Msg
	{
		/// <summary>
		/// Filled only by Builder, in the order the entries appear in the stream, so consumers see
		/// the events in the order they were sent.
		/// </summary>
		private List<IFightEvent> infos = new List<IFightEvent>();

		public S2C_FightingEvent()
		{
		}

		public override int MessageID
		{
			get
			{
				return 312;
			}
		}

		/// <summary>
		/// 都是战斗事件，FightEventBase
		/// </summary>
		public List<IFightEvent> Infos { get { return infos; } }
		
		/// <summary>
		/// Returns null rather than an empty message when the count is over 1000, so callers must
		/// handle null. A zero or negative count yields a message with an empty list.
		/// </summary>
		public static IS2C_Msg Builder(Stream buffer)
		{
			S2C_FightingEvent rtnValue = new S2C_FightingEvent();
			short len = 0;
			// The count is a signed 16-bit value, so a negative value skips the loop entirely.
			buffer.Read(out len);

			// 某种错误导致了战斗事件数量的错误并导致这里为大量的循环读取。
			if (len > 1000)
			{
				Debug.LogError("读取[战斗事件]消息时数量大于1000，忽略该消息！");
				return null;
			}

			if (len > 0)
			{
				for (int i = 0; i < len; ++i)
				{
					IFightEvent info = null;
					byte etypeValue = 26;
					string actor = string.Empty;
					buffer.Read(out etypeValue);
					buffer.Read(out actor);
					// The byte is cast straight to the enum with no range check, so an unknown
					// value reaches the default branch.
					逻辑.战斗事件 etype = (逻辑.战斗事件)etypeValue;
					switch (etype)
					{
						case 逻辑.战斗事件.进击:
							{
								// Each case reads its fields in exactly the order they sit in the
								// stream; reordering these reads misplaces every field after them.
								var evt = new AttackFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.spd);
								buffer.Read(out evt.freeDelay);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.击退:
							{
								var evt = new BeAttackFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.spd);
								buffer.Read(out evt.freeDelay);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.击飞:
							{
								// Knock-up carries the most fields, eight reads in total, and all
								// of them must stay in this order.
								var evt = new BeClobberFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.spd);
								buffer.Read(out evt.fs);
								buffer.Read(out evt.freeDelay);
								buffer.Read(out evt.comboFly);
								buffer.Read(out evt.atkerID);
								buffer.Read(out evt.clobber);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.射线拉回:
							{
								var evt = new RayDragBackFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.spd);
								buffer.Read(out evt.hspd);
								buffer.Read(out evt.freeDelay);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.射线击飞:
							{
								var evt = new RayBeClobberFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.spd);
								buffer.Read(out evt.hspd);
								buffer.Read(out evt.freeDelay);
								buffer.Read(out evt.r);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.掉血 :
							{
								var evt = new LostHPFightEvent();
								buffer.Read(out evt.fatal);
								buffer.Read(out evt.crit);
								buffer.Read(out evt.changedHp);
								buffer.Read(out evt.nowHp);
								buffer.Read(out evt.atkerID);
								buffer.Read(out evt.water);
								buffer.Read(out evt.fire);
								buffer.Read(out evt.thund);
								buffer.Read(out evt.skillId);
								buffer.Read(out evt.hwId);
								buffer.Read(out evt.buffId);
								buffer.Read(out evt.isRej);
								buffer.Read(out evt.damage);
								buffer.Read(out evt.combo);
								info = evt;
							}
							break;
						// Dodge has no payload beyond the type and actor id, so nothing more is
						// read for it.
						case 逻辑.战斗事件.闪避 : info = new DodgeFightEvent(); break;
						case 逻辑.战斗事件.回血 :
							{
								var evt = new AddHPFightEvent();
								buffer.Read(out evt.fatal);
								buffer.Read(out evt.crit);
								buffer.Read(out evt.suckBlood);
								buffer.Read(out evt.changedHp);
								buffer.Read(out evt.nowHp);
								buffer.Read(out evt.buffId);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.增加buff :
							{
								var evt = new AddBuffFightEvent();
								buffer.Read(out evt.buffId);
								buffer.Read(out evt.delay);
								// The time is not sent by the server. It is stamped with the local
								// real time at decode, and that clock ignores Time.timeScale.
								evt.time = Time.realtimeSinceStartup;
								info = evt;
							}
							break;
						case 逻辑.战斗事件.移除buff :
							{
								var evt = new RemoveBuffFightEvent();
								buffer.Read(out evt.buffId);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.移动速度变化 :
							{
								var evt = new ChangeMoveSpeedFightEvent();
								buffer.Read(out evt.spd);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.生命变化 :
							{
								var evt = new ChangeHpFightEvent();
								buffer.Read(out evt.hp);
								buffer.Read(out evt.maxHp);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.气力变化:
							{
								var evt = new ChangeMpFightEvent();
								buffer.Read(out evt.eng);
								buffer.Read(out evt.maxEng);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.获得道具 :
							{
								var evt = new ItemGottaFightEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.itemId);
								buffer.Read(out evt.num);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.生物死亡 :
							{
								var evt = new DeathFightEvent();
								buffer.Read(out evt.times);
								buffer.Read(out evt.timer);
								buffer.Read(out evt.killer);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.变化飞行模式 :
							{
								var evt = new FlyingSwitchEvent();
								buffer.Read(out evt.mode);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.飞行模式移动:
							{
								var evt = new FlyingMoveEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								buffer.Read(out evt.ox);
								buffer.Read(out evt.oy);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.飞行模式停止移动:
							{
								var evt = new FlyingStopMoveEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.瞬移 :
							{
								var evt = new GotoPointEvent();
								buffer.Read(out evt.x);
								buffer.Read(out evt.y);
								info = evt;
							}
							break;
						// This event reads its own payload in its constructor, so its field order
						// is defined there and not here.
						case 逻辑.战斗事件.发暗器 : info = new HWReleaseEvent(buffer); break;
						case 逻辑.战斗事件.暗器消失:
							{
								var evt = new HWDisappearEvent();
								buffer.Read(out evt.hwId);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.升级:
							{
								var evt = new FightLvupEvent();
								buffer.Read(out evt.level);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.倒计时事件:
							{
								var evt = new FightTimerEvent();
								buffer.Read(out evt.msg);
								buffer.Read(out evt.countTime);
								info = evt;
							}
							break;
						case 逻辑.战斗事件.怪物出生点消失:
							var bpdevent = new BPDisappearedEvent();
							buffer.Read(out bpdevent.id);
							// Removes the spawn point from shared scene state right away, during
							// decoding, before any handler sees the event.
							AutoSingleT<SharedScenesInfo>.Inst.RemoveMonsterBP(bpdevent.id);
							info = bpdevent;
							break;
						case 逻辑.战斗事件.播放慢动作: info = new OnSlowMotionEvent { }; break;
						case 逻辑.战斗事件.复活: info = new OnRelifeEvent { }; break;
						// Unknown types keep their type but read no payload, so the next entry's
						// type byte is read straight after this actor id.
						default: info = new UnDefineEventBase{etype = etype};break;
					}
					// The actor id is assigned here once for every event type instead of in each
					// case.
					var btevent = info as FightEventBase;
					btevent.actorID = actor;
					rtnValue.infos.Add(info);
				}
			}
			return rtnValue;
		}
	}
}
