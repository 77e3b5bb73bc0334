/*
 * Defines the store's product categories, and the result of comparing an attribute: greater, less
 * or equal.
 */
using UnityEngine;
using Assets.Script.UIView.Popup;
namespace Assets.Script.UIView.Item
{
    public enum 商城商品分类
    {
        礼包,
        道具,
        材料,
        max,
    }
    enum 属性对比结果
    {
        大于,
        小于,
        等于,
        max,
    }
}
