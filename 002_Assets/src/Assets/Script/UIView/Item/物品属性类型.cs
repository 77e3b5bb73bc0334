/*
 * 物品详情界面逐项列出的属性: 每项的名字即界面上那个标签的名字(GenEnumDictValues 按名字找).
 */
namespace Assets.Script.UIView.Item
{
    /// <summary>装备详情的属性标签, 从前后缀名起</summary>
    public enum 装备物品属性类型 { 前后缀名, 装备名, 角色名, 装备等级, 穿戴部位, 穿戴等级, max }

    /// <summary>普通物品详情的属性标签, 从物品名起</summary>
    public enum 物品属性类型 { 物品名, 物品数量, max }
}
