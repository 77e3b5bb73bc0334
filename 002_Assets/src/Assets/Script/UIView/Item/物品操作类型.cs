/*
 * Lists the operations on an item, from use at 0 to claim at 7.
 */
using UnityEngine;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
namespace Assets.Script.UIView.Item
{
    public enum 物品操作类型 { 使用, 装备, 合成, 选中, 替换, 发送, 取下, 领取, max }
}
