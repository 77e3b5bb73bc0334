/*
 * Lists the honor shop's item filters: gift packs, props and materials, then max.
 */
namespace Assets.Script.UIView.PVP
{
	public enum 荣誉商店物品筛选 { 礼包, 道具, 材料, max }
}
