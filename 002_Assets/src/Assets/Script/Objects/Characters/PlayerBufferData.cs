/*
 * Builds a status-effect record for a movable owner from a table entry and two timers, then
 * requests visual effects for it. The effect arrives through a callback, possibly after Get
 * returns, so code that drops a record should set markRemoved to stop a late effect from
 * attaching.
 */
using System;
using System.Collections.Generic;
using Assets.Script;
using Assets.Script.Events;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects.Movables;
using UnityEngine;

namespace Assets.Script.Objects.Characters
{
	public class PlayerBufferData
	{
		private static List<int> CanClearBuffIDs = new List<int> { 60001 };
		
		public bool markRemoved;
		public float timer;
		public float time;
		public EffectEvent effect;
		public bool canClear;
		public int lv;
		public int gid;

		public static PlayerBufferData Get(int id, BufferLuaTable.ValDesc data, float t, float ti, MovableBase owner)
		{
			PlayerBufferData buff = new PlayerBufferData();
			buff.lv = data.key2.lv;
			// gid takes the passed id, not data.key2.id; that same id keys both effects created
			// below.
			buff.gid = id;
			buff.timer = t;
			buff.time = ti;
			// True only when the entry's key2.id appears in CanClearBuffIDs.
			buff.canClear = CanClearBuffIDs.Contains(data.key2.id);
			buff.effect = null;
			EffectEventFactory.Create(事件特效类型.获得状态特效, owner, null
				, delegate (EffectEvent e)
					{
						// If the record was already marked removed, the new effect is broken
						// rather than stored, so it does not linger on the owner.
						if (buff == null || buff.markRemoved)
						{
							if (null != e)
							{
								e.Break();
							}
							return;
						}
						buff.effect = e;
					}, id);
			// 非基础场景中显示获得状态冒字特效
			if (null != InSceneLogicModel.Inst && 场景类型.城镇 != InSceneLogicModel.Inst.SceneType)
			{
				EffectEventFactory.Create(事件特效类型.获得状态冒字, owner, null, null, id);
			}
			return buff;
		}
	}
}
