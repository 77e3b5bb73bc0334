/*
 * Loads the animation table from Lua data and looks entries up by animation ID plus animation
 * group. Each row's key holds the two IDs. Its value holds a name, per-segment speed, fade and
 * wrap-mode arrays, a drop-distance limit and sound IDs. After loading, OnDataLoaded copies the
 * key's ID into the value as its AnimType. Pair lookups go through one reused key object, and a
 * group query scans every key.
 */
using System.Collections.Generic;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport;
using UniLua;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    //动作表
    public class AnimationLuaTable : LuaTableReader<AnimationLuaTable, AnimationLuaTable.KeyDesc, AnimationLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Animation;


        public class KeyDesc : LuaTableKeyValue
        {
			internal int		id				= -1;
			internal int animGroupID = -1; 
			
			
			/// <summary>
			/// Shared by every GenKey call, so a key it returns is overwritten by the next lookup
			/// and must not be kept.
			/// </summary>
			static KeyDesc CackeKey = new KeyDesc();
			public override int Count { get { return 2; } }
			public override bool Init ( StkId[] ps )
			{
				if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
				{
					return false;
				}
                if (!LuaDataReadHelper.ReadNumber(ps[1].V, out animGroupID))
				{
					return false;
				}
				GenHashCode();
				return true;
			}
            void GenHashCode()
				{
                // For example, ID 3 in group 12 hashes to 300012; pairs stay distinct in the hash
                // while animGroupID lies within 0 to 99999.
                mHashCode = id * 100000 + animGroupID;
			}

			
			static internal KeyDesc GenKey (int id,int animGroupID)
			{
				CackeKey.id = id;
				CackeKey.animGroupID = animGroupID;
				CackeKey.GenHashCode();
				return CackeKey;
			}
        }


        public class ValDesc : LuaTableKeyValue
        {
            internal float[] speed;
			internal float[] fade;
			internal int[] mode;
			int[] sounds;
			float dropedDistLimit;

            
            internal AnimType type = AnimType.max;
			internal string			name			= string.Empty;

			public override int Count { get { return 6; } }
			public override bool Init ( StkId[] ps )
			{
			    // Fields are read in a fixed order: name, speed, fade, mode, drop-distance limit,
			    // then sounds. Any failed read rejects the row.
			    int index = 0;

				name	 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);

				if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out speed) == null)
				{
					return false;
				}
				if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out fade) == null)
				{
					return false;
				}
				if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out mode) == null)
				{
					return false;
				}
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out dropedDistLimit))
                {
                    return false;
                }
                if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out sounds) == null)
                {
                    return false;
                }


				// The speed, fade and mode arrays must all have the same length so SegmentCount
				// indexes each of them. For example, three speeds with two fades logs an error and
				// rejects the row. The sounds array has no such check.
				if (speed.Length != fade.Length)
				{
					Debug.LogError(string.Format("动作表中的动作[{0}]播放速度和淡入淡出的分段数不一致！", name));
					return false;
				}
				if (fade.Length != mode.Length)
				{
					Debug.LogError(string.Format("动作表中的动作[{0}]淡入淡出和播放模式的分段数不一致！", name));
					return false;
				}

				return true;
			}

			public AnimType AnimType
			{
				get
				{
					return type;
				}
			}

			/// <summary>
			/// 分段数量
			/// </summary>
			public int SegmentCount
			{
				get
				{
					if (speed == null)
					{
						return 0;
					}
					return speed.Length;
				}
			}

			public string Name
			{
				get
				{
					return name;
				}
			}

			/// <summary>单个动作的播放速度</summary>
			public float[] Speed
			{
				get
				{
					return speed;
				}
			}

			/// <summary>单个动作的淡出时间</summary>
			public float[] FadeTime
			{
				get
				{
					return fade;
				}
			}

			/// <summary>单个动作的播放模式</summary>
			public int[] WrapMode
			{
				get
				{
					return mode;
				}
			}

            public int[] Sounds
            {
                get
                {
                    return sounds;
                }
            }

            public float DorpedLimit
            {
                get
                {
                    return dropedDistLimit;
                }
            }
        }


        public static AnimationLuaTable Inst
        {
            get
            {
                // The as cast yields null when the proxy's entry is not an AnimationLuaTable.
                return LuaDataTableProxy.Inst[LuaTableType.Animation] as AnimationLuaTable;
            }
        }

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // The value's AnimType is the key's ID cast to the enum, so rows sharing an ID in
            // different groups share a type.
            d.type = (AnimType)k.id;
        }
		//获取单个动作动画的定义
		public ValDesc this[int id,int animGroupID]
		{
			get
			{
                KeyDesc key = KeyDesc.GenKey(id, animGroupID);
				// An unknown pair returns null instead of throwing.
				if (!mTableDatas.ContainsKey(key))
				{
					return null;
				}
				ValDesc val = mTableDatas[key];
				return val;
			}
		}

		public ValDesc this[AnimType id, int animGroupID]
		{
			get
			{
                return this[(int)id, animGroupID];
			}
		}

		public ValDesc[] this[int animGroupID]
		{
			get
			{
				// Builds a new array on each call by walking every key in dictionary enumeration
				// order; an unknown group gives an empty array.
				List<ValDesc> vals = new List<ValDesc>();
				foreach (var key in mTableDatas.Keys)
				{
					if(key.animGroupID		== animGroupID)
						vals.Add(mTableDatas[key]);
				}
				return vals.ToArray();
			}
		}

		public static AnimType AnimType(int animID)
		{
			return (AnimType)animID;
		}
    }
}
