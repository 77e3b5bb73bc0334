-- 技能震屏表: 技能ID | 震动等级
__SkillShakeTable = {
    {102, 1},
    {104, 1},
}
