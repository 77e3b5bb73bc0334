/*
 * One member for each Lua data table. The loader reads the global __<member>Table into the reader
 * registered for it, in this order (Npc before Task, Equip and InlayItem before SuitItem: their
 * readers look up rows of those tables while reading).
 */
namespace Assets.Script.LuaSupport
{
    /// <summary>
    /// LUA数据表类型
    /// </summary>
    public enum LuaTableType
    {
        Animation,
        Buffer,
        Chapter,
        Const,
        D2DLoginGift,
        DropList,
        DropRule,
        EffectEvent,
        Emoticon,
        Enemy,
        Equip,
        EquipUpgrade,
        Event,
        FloatingText,
        Guide,
        HideWeapon,
        HideWeaponRes,
        InlayItem,
        Instance,
        Item,
        LoadingTips,
        Model,
        Music,
        Notice,
        Npc,
        PlayerName,
        Prefix,
        Prop,
        Role,
        Scene,
        Shop,
        Skill,
        SkillAdd,
        SkillDamage,
        SkillShake,
        Sound,
        SuitItem,
        Task,
        Title,
        VIP,
        Vitality,
        VitalityGift,
    }
}
