-- 数据表脚本入口: 载入每个数据表(全局变量 __<LuaTableType>Table), 返回游戏逻辑的方法表
local tables = {
    "Animation", "Buffer", "Chapter", "Const", "D2DLoginGift", "DropList", "DropRule", "EffectEvent",
    "Emoticon", "Enemy", "Equip", "EquipUpgrade", "Event", "FloatingText", "Guide", "HideWeapon",
    "HideWeaponRes", "InlayItem", "Instance", "Item", "LoadingTips", "Model", "Music", "Notice", "Npc",
    "PlayerName", "Prefix", "Prop", "Role", "Scene", "Shop", "Skill", "SkillAdd", "SkillDamage",
    "SkillShake", "Sound", "SuitItem", "Task", "Title", "VIP", "Vitality", "VitalityGift",
}

for _, name in ipairs(tables) do
    dofile("GameLogic/Tables/" .. name .. ".lua")
end

return {}
