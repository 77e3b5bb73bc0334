/*
 * Loads buff rows from Lua data and lets callers look them up by buff id alone or by id plus
 * level. Each row's ValDesc.Init parses fifteen columns in a fixed order. It builds the row's own
 * KeyDesc2 from the id and level columns and turns the attribute strings into IBuffAttr objects.
 * OnDataLoaded then files the row under that KeyDesc2 in a second dictionary, next to the base
 * reader's mTableDatas, which is keyed by KeyDesc. Both indexers build their lookup key from a
 * shared static instance, so a key is only good until the next GenKey call on the same key type.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using System;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class BufferLuaTable : LuaTableReader<BufferLuaTable, BufferLuaTable.KeyDesc, BufferLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Buffer;

        public BufferLuaTable()
            : base()
        {
            // The (id, level) index has to exist before OnDataLoaded runs, because that method
            // adds to it with no null check.
            mTable2Datas = new Dictionary<KeyDesc2, ValDesc>();
        }

        public static BufferLuaTable Inst
        {
            get
            {
                // The `as` cast gives null when the proxy's Buffer entry is not a BufferLuaTable,
                // so callers get null rather than an exception.
                return LuaDataTableProxy.Inst[LuaTableType.Buffer] as BufferLuaTable;
            }
        }

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // Only the first row for a given id and level pair is indexed here; later rows with
            // the same pair are skipped without a message. Lookups by id alone still go through
            // the base dictionary.
            if (!mTable2Datas.ContainsKey(d.key2))
            {
                mTable2Datas.Add(d.key2, d);
            }
        }

        /// <summary>
        /// Secondary index from (id, level) to row, filled by OnDataLoaded; mTableDatas holds the
        /// same rows keyed by id only.
        /// </summary>
        protected Dictionary<KeyDesc2, ValDesc> mTable2Datas;

        public ValDesc this[int id]
        {
            get
            {
                // GenKey returns the shared cached key, so this lookup has to finish before any
                // other GenKey call reuses it. An id with no row gives null instead of throwing.
                var key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) { return null; }
                var t = mTableDatas[key];
                return t;
            }
        }

        public ValDesc this[int id, int lv]
        {
            get
            {
                // The level is narrowed to byte to match KeyDesc2.lv, so a level of 300 becomes 44
                // and looks up level 44. A pair with no row gives null.
                var key = KeyDesc2.GenKey(id, (byte)lv);
                if (!mTable2Datas.ContainsKey(key)) { return null; }
                var t = mTable2Datas[key];
                return t;
            }
        }

        //key表结构
        public class KeyDesc : LuaTableKeyValue
        {
            protected int id; //id1(4Byte)
            /// <summary>
            /// A single reusable instance handed out by GenKey, so lookups create no new key
            /// object; its id is overwritten on every call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override bool Init(UniLua.StkId[] ps)
            {
                // The first column has to be an integer; if the read fails, the key is rejected
                // and GenHashCode is skipped.
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            protected void GenHashCode()
            {
                // The hash is the id itself, so id 42 hashes to 42.
                mHashCode = id;
            }

            public override int Count
            {
                get { return 1; }
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public int ID
            {
                get
                {
                    return id;
                }
            }
        }

        public class KeyDesc2 : LuaTableKeyValue
        {
            public int id; 
            public byte lv;
            /// <summary>
            /// Shared instance returned by GenKey; its id and lv change on every call, so a
            /// returned key must not be stored.
            /// </summary>
            private static KeyDesc2 CackeKey = new KeyDesc2();

            public override int Count
            {
                get { return 2; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                GenHashCode();
                return true;
            }

            public void GenHashCode()
            {
                // Packs id and level into one int: id 12 with level 3 gives 1200003. A byte level
                // always stays below 100000, but ids above 21474 push the product past int range,
                // and it wraps in the default unchecked context.
                mHashCode =  id * 100000 + lv;
            }
            internal static KeyDesc2 GenKey(int id,byte lv)
            {
                CackeKey.id = id;
                CackeKey.lv = lv;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        //val表结构
        public class ValDesc : LuaTableKeyValue
        {
            private string name1 = string.Empty;
            private string name2 = string.Empty;
            private bool show;  // 0为显示。 1为隐藏

            /// <summary>
            /// Built by Init from this row's id and level columns; OnDataLoaded uses it to file the
            /// row in the (id, level) index.
            /// </summary>
            public KeyDesc2 key2;

            private string desc = string.Empty;
            private string freeDesc = string.Empty;
            private string icon = string.Empty;
            private byte fight;
            /// <summary>
            /// Parsed buff effects in the order their entries appear, with blank entries left out;
            /// the two total-rate types store a null slot.
            /// </summary>
            private IBuffAttr[] buffAttrs;

            public ValDesc()
                : base()
            {
            }

            public override int Count
            {
                // Matches the columns Init reads: id, two names, show flag, level, fight, one more
                // integer, description, free description, icon, attribute strings, two effects,
                // sounds and event sounds.
                get { return 15; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                // i walks the columns in order, and j holds integer flags for a moment.
                int i = 0, j = -1, id = 0, lv = 0;
                // A failed numeric read returns false at once, and the remaining fields keep their
                // earlier values.
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out id))
                {
                    return false;
                }
                name1 = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                name2 = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out j))
                {
                    return false;
                }
                // Any non-zero value hides the buff, not only 1.
                show = j == 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out lv))
                {
                    return false;
                }
                key2 = new KeyDesc2();
                key2.id = id;
                // Levels above 255 wrap when cast, so 256 becomes 0.
                key2.lv = (byte)lv;
                // GenHashCode reads the id and lv just set, so it has to run after them or the key
                // keeps an old hash.
                key2.GenHashCode();
                
                if(!LuaDataReadHelper.ReadNumber<byte>(ps[i++].V,out fight)){
                    return false;
                }

                // This column has to parse as an integer for the row to load, but Init keeps none
                // of its value.
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out j))
                {
                    return false;
                }
                desc = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                freeDesc = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                icon = LuaDataReadHelper.ReadUtf8String(ps[i++].V);

                // One malformed attribute string fails the whole row.
                if (!ReadBuffAttrs(ps[i++].V))
                {
                    return false;
                }

                effect1 = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                effect2 = LuaDataReadHelper.ReadUtf8String(ps[i++].V);

                // ReadNumberArray fills the out field; a null return counts as failure and rejects
                // the row.
                if (LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out sounds) == null)
                {
                    return false;
                }

                if (LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out eventSounds) == null)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Turns each "type:arg:arg" string into an IBuffAttr, and which arguments are needed
            /// depends on the type. For example, "T:P:0.5", where T is the 属性提升 integer and P a
            /// 属性项类型 integer, gives BuffAttrAdvProp(P, 0.5). The first bad entry logs an error and
            /// returns false, so no partial array is stored.
            /// </summary>
            private bool ReadBuffAttrs(UniLua.TValue v)
            {
                var list = new List<IBuffAttr>();
                var strs = LuaDataReadHelper.ReadStringArray(v);
                for (int i = 0; i < strs.Length; ++i)
                {
                    // Blank entries are skipped and take no slot in the array.
                    if (string.IsNullOrEmpty(strs[i])) { continue; }
                    // Parts are split on ':', and the first part is always the integer type.
                    var temp = strs[i].Split(":".ToCharArray());
                    if (temp.Length > 0)
                    {
                        IBuffAttr pro = null;
                        var itemValue = 0;
                        if (!Int32.TryParse(temp[0], out itemValue))
                        {
                            Debug.LogError("状态附加属性类型解析失败:" + strs[i]);
                            return false;
                        }
                        // The cast accepts any integer; values that match none of the cases below
                        // reach default and fail.
                        var buffAttrType = (状态改变属性类型)itemValue;
                        switch (buffAttrType)
                        {
                            case 状态改变属性类型.属性提升:
                            case 状态改变属性类型.属性降低:
                            case 状态改变属性类型.属性提升率:
                            case 状态改变属性类型.属性降低率:
                            case 状态改变属性类型.打怪经济收益增加:
                                // These five types need three parts: the type, a 属性项类型 integer and
                                // a float value.
                                if (temp.Length < 3 || !Int32.TryParse(temp[1], out itemValue))
                                {
                                    Debug.LogError("Prop属性类型解析失败:" + strs[i]);
                                    return false;
                                }

                                var txt = (属性项类型)itemValue;
                                
                                float fvalue = 0f;
                                if (!float.TryParse(temp[2], out fvalue))
                                {
                                    Debug.LogError("Prop属性值解析失败:" + strs[i]);
                                    return false;
                                }
                                if (buffAttrType == 状态改变属性类型.属性提升)
                                {
                                    pro = new BuffAttrAdvProp(txt, fvalue);
                                }
                                else if (buffAttrType == 状态改变属性类型.属性降低)
                                {
                                    pro = new BuffAttrDepProp(txt, fvalue);
                                }
                                else if (buffAttrType == 状态改变属性类型.属性提升率)
                                {
                                    pro = new BuffAttrAdvPropPer(txt, fvalue);
                                }
                                else if (buffAttrType == 状态改变属性类型.属性降低率)
                                {
                                    pro = new BuffAttrDepPropPer(txt, fvalue);
                                }
                                else if (buffAttrType == 状态改变属性类型.打怪经济收益增加)
                                {
                                    pro = new BuffAttrChangeYieldPropPer(txt, fvalue);
                                }
                                break;
                            case 状态改变属性类型.持续恢复生命:
                            case 状态改变属性类型.持续减少生命:
                            case 状态改变属性类型.持续恢复生命率:
                            case 状态改变属性类型.持续减少生命率:
                                fvalue = 0f;
                                // The four HP-over-time types read two floats. Going by the error
                                // texts, the second part is the amount and the third is the tick
                                // interval.
                                if (temp.Length < 3 || !float.TryParse(temp[1], out fvalue))
                                {
                                    Debug.LogError("恢复生命值解析失败:" + strs[i]);
                                    return false;
                                }
                                float fvalue1 = 0f;
                                if (!float.TryParse(temp[2], out fvalue1))
                                {
                                    Debug.LogError("恢复生命间隔时间值解析失败:" + strs[i]);
                                    return false;
                                }
                                if (buffAttrType == 状态改变属性类型.持续恢复生命)
                                {
                                    pro = new BuffAttrResHPTick(fvalue, fvalue1);
                                }
                                else if (buffAttrType == 状态改变属性类型.持续减少生命)
                                {
                                    pro = new BuffAttrLesHPTick(fvalue, fvalue1);
                                }
                                else if (buffAttrType == 状态改变属性类型.持续恢复生命率)
                                {
                                    pro = new BuffAttrResHPTickPer(fvalue, fvalue1);
                                }
                                else if (buffAttrType == 状态改变属性类型.持续减少生命率)
                                {
                                    pro = new BuffAttrLesHPTickPer(fvalue, fvalue1);
                                }
                                break;
                            // These states take no arguments, and any extra parts are ignored.
                            case 状态改变属性类型.金身:
                                pro = new BuffStateBlock();
                                break;
                            case 状态改变属性类型.无敌:
                                pro = new BuffStateInvincible();
                                break;
                            case 状态改变属性类型.改变技能等级:
                            case 状态改变属性类型.改变技能CD:
                                // The second part is an integer rule id passed to the skill-change
                                // buff.
                                if (!Int32.TryParse(temp[1], out itemValue))
                                {
                                    Debug.LogError("技能改变规则ID解析失败:" + strs[i]);
                                    return false;
                                }
                                if (buffAttrType == 状态改变属性类型.改变技能等级)
                                {
                                    pro = new BuffChangeSkillLv(itemValue);
                                }
                                else if (buffAttrType == 状态改变属性类型.改变技能CD)
                                {
                                    pro = new BuffChangeSkillCD(itemValue);
                                }
                                break;
                            case 状态改变属性类型.怪物用碰到后被击飞:
                                pro = new MonsterBuffAttr();
                                break;
                            case 状态改变属性类型.怪物用天生技能CD时间降为原来的百分比:
                                float pffvalue = 0f;
                                // The second part is a float passed to MonsterBuffAttr1.
                                if (!float.TryParse(temp[1], out pffvalue))
                                {
                                    Debug.LogError("怪物天生技能CD时间降低解析失败:" + strs[i]);
                                    return false;
                                }
                                pro = new MonsterBuffAttr1(pffvalue);
                                break;
                            case 状态改变属性类型.总属性提升率:
                            case 状态改变属性类型.总属性降低率:
                                // These two types create no object, so the null left in pro is
                                // added below and takes up a slot.
                                break;
                            default:
                                // An unknown type stops parsing and fails the row.
                                Debug.LogError("未知的状态附加属性类型:" + buffAttrType);
                                return false;
                        }
                        list.Add(pro);
                    }
                }
                // Reached only when every non-blank entry has parsed.
                buffAttrs = list.ToArray();
                return true;
            }

            public string Name1 { get { return name1; } }
            public string Name2 { get { return name2; } }
            /// <summary>
            /// 是否显示
            /// </summary>
            public bool IsShow
            {
                get { return show; }
            }

            public string Desc { get { return desc; } }
            /// <summary>
            /// 花费绑定钻石所显示的介绍
            /// </summary>
            public string FreeDesc { get { return freeDesc; } }
            /// <summary>
            /// 图标
            /// </summary>
            public string Image { get { return icon; } }

            /// <summary>
            /// True only when the fight column is exactly 1.
            /// </summary>
            public bool IsFihgt { get { return fight == 1; } }
            /// <summary>
            /// 状态图关联的具体的buff属性
            /// </summary>
            public IBuffAttr this[int index]
            {
                get
                {
                    // An out-of-range index returns null. An in-range index can also return null
                    // for the two total-rate types.
                    if (index >= 0 && index < buffAttrs.Length)
                    {
                        return buffAttrs[index];
                    }
                    return null;
                }
            }

            private string effect1 = String.Empty;
            private string effect2 = String.Empty;
            /// <summary>
            /// buff挂在玩家身上的特效
            /// </summary>
            public string Effect1
            {
                get
                {
                    return effect1;
                }
            }
            /// <summary>
            /// buff挂在玩家身上的特效
            /// </summary>
            public string Effect2
            {
                get
                {
                    return effect2;
                }
            }
            private int[] sounds;
            /// <summary>
            /// 音效
            /// </summary>
            public int[] Sounds { get { return sounds; } }
            private int[] eventSounds;
            /// <summary>
            /// 事件关联的音效
            /// </summary>
            public int[] EventSounds
            {
                get
                {
                    return eventSounds;
                }
            }
        }
    }
}
