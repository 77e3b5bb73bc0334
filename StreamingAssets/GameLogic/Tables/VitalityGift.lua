-- 活跃度礼包表: 活跃度 | 礼包
__VitalityGiftTable = {
    {20, {5001}},
}
