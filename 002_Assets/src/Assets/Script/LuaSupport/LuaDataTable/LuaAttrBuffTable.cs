/*
 * Turns buff effects into a 状态改变属性类型 category plus a display string through IBuffAttr. Attribute
 * buffs keep an attribute kind and an amount, and health-over-time buffs keep an amount and an
 * interval. Skill-change buffs keep a rule ID, and the state and monster buffs carry fixed or
 * ratio-based text. Each concrete class fixes its Type, so a caller picks the class that matches
 * an effect and reads Type and StrValue for display.
 */
using Assets.Script.LuaSupport;
using UnityEngine;
using UniLua;
using Assets.Script.Shared;
using Assets.Script.Controllers;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;


namespace Assets.Script.LuaSupport.LuaDataTable
{
    public interface IBuffAttr
    {
        状态改变属性类型 Type { get; }

        string StrValue { get; }
    }

    /// <summary>
    /// StrValue formats only val, with pid stored alongside for subclasses. For example, val 1.5
    /// shows as 1.5 in the current culture's number format.
    /// </summary>
    public abstract class BuffAttrProp : IBuffAttr
    {
        protected 属性项类型 pid = 属性项类型.max;
        protected float val = 0;

        public BuffAttrProp(属性项类型 t,float v)
        {
            pid = t;
            val = v;
        }

        public virtual string StrValue
        {
            get { return val.ToString(); }
        }

        public abstract 状态改变属性类型 Type { get; }
    }

    public class BuffAttrAdvProp : BuffAttrProp
    {
        public BuffAttrAdvProp(属性项类型 t, float v): base(t,v) {}

        public override 状态改变属性类型 Type { get { return 状态改变属性类型.属性提升; } }
    }
    public class BuffAttrDepProp : BuffAttrProp
    {
        public BuffAttrDepProp(属性项类型 t, float v) : base(t, v) { }

        public override 状态改变属性类型 Type { get { return 状态改变属性类型.属性降低; } }
    }
    public class BuffAttrAdvPropPer : BuffAttrProp
    {
        public BuffAttrAdvPropPer(属性项类型 t, float v): base(t,v) {}
        

	    public override 状态改变属性类型 Type { get { return 状态改变属性类型.属性提升率; } }
		
        /// <summary>
        /// Truncates toward zero before adding the percent sign, so 12.7 shows "12%" and -3.9 shows
        /// "-3%".
        /// </summary>
        public override string StrValue
        {
            get { return ((int)val).ToString() + "%"; }
        }

    }
    public class BuffAttrDepPropPer: BuffAttrProp
    {
        public BuffAttrDepPropPer(属性项类型 t, float v): base(t,v) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.属性降低率; } }
		
        public override string StrValue
        {
            // Same truncation as the rate-increase class, so 8.9 shows "8%".
            get { return ((int)val).ToString() + "%"; }
        }

    }
	
    /// <summary>
    /// StrValue pairs the amount with its interval in seconds, so val 50 and time 2 show "50/2s".
    /// </summary>
    public abstract class BuffAttrHP : IBuffAttr
    {
        protected float val = 0;
        protected float time = 0;

        public BuffAttrHP(float v, float t) { val = v; time = t; }

        public virtual string StrValue { get { return val.ToString() + "/" + time.ToString() + "s"; } }

        public abstract 状态改变属性类型 Type { get; }
    }

    public class BuffAttrResHPTick : BuffAttrHP
    {
        public BuffAttrResHPTick(float v, float t): base(v,t){}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.持续恢复生命; } }
    }

    public class BuffAttrLesHPTick: BuffAttrHP
    {
        public BuffAttrLesHPTick(float v, float t): base(v,t) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.持续减少生命; } }
    }

    public class BuffAttrResHPTickPer : BuffAttrHP
    {
        public BuffAttrResHPTickPer(float v, float t): base(v,t) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.持续恢复生命率; } }
        /// <summary>
        /// Percent form of the same text, so val 5 and time 1 show "5%/1s".
        /// </summary>
        public override string StrValue { get { return val.ToString() + "%/" + time.ToString() + "s"; } }

    }

    public class BuffAttrLesHPTickPer: BuffAttrHP
    {
        public BuffAttrLesHPTickPer(float v, float t): base(v,t) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.持续减少生命率; } }
        public override string StrValue { get { return val.ToString() + "%/" + time.ToString() + "s"; } }
    }

    /// <summary>
    /// Fixed type and text with no data. Both members are virtual, so a subclass can replace them.
    /// </summary>
    public class BuffStateBlock : IBuffAttr
	{
        public virtual 状态改变属性类型 Type { get { return 状态改变属性类型.金身; } }
        public virtual string StrValue { get { return SharedShowStrings.金身.ToString(); } }
	}

    public class BuffStateInvincible : IBuffAttr
	{
        public virtual 状态改变属性类型 Type { get { return 状态改变属性类型.无敌; } }
        public virtual string StrValue { get { return SharedShowStrings.无敌.ToString(); } }
	}

    /// <summary>
    /// Shows the raw rule ID, so 42 shows "42".
    /// </summary>
    public abstract class BuffChangeSkill : IBuffAttr
    {
        protected int ruleID = 0;

        public BuffChangeSkill(int id) { ruleID = id; }

        public virtual string StrValue { get { return ruleID.ToString(); } }

        public abstract 状态改变属性类型 Type { get; }
    }

    public class BuffChangeSkillLv: BuffChangeSkill
    {
        public BuffChangeSkillLv(int id): base(id) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.改变技能等级;  } }
        public override string StrValue { get { return ruleID.ToString(); } }
    }

    public class BuffChangeSkillCD : BuffChangeSkill
    {
        public BuffChangeSkillCD(int id) : base(id) {}
        public override 状态改变属性类型 Type { get { return 状态改变属性类型.改变技能CD;  } }
        public override string StrValue { get { return ruleID.ToString(); } }
    }

    public class BuffAttrChangeYieldPropPer : BuffAttrProp
    {
        public BuffAttrChangeYieldPropPer(属性项类型 t, float v) : base(t, v) {}

        public override 状态改变属性类型 Type { get { return 状态改变属性类型.打怪经济收益增加;  } }
        /// <summary>
        /// Truncated like the other percent values and then suffixed, so 20.6 shows "20%+".
        /// </summary>
        public override string StrValue { get { return ((int)val).ToString() + "%+"; } }
    }

    public class MonsterBuffAttr : IBuffAttr
	{
        public 状态改变属性类型 Type { get { return 状态改变属性类型.怪物用碰到后被击飞; } }
        /// <summary>
        /// Returns an empty string, so this buff contributes no value text.
        /// </summary>
        public string StrValue { get { return string.Empty; } }
	}

    public class MonsterBuffAttr1: IBuffAttr
    {
        public float ratio;
        public MonsterBuffAttr1(float r)
        {
            ratio = r;
        }

        public 状态改变属性类型 Type { get { return 状态改变属性类型.怪物用天生技能CD时间降为原来的百分比; } }

        /// <summary>
        /// ratio is multiplied by 100 and truncated rather than rounded, so 0.5 shows "50%-" and
        /// 0.255 shows "25%-".
        /// </summary>
        public string StrValue { get { return ((int)(ratio * 100)).ToString() + "%-"; } }
    }
}
