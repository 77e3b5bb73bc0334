/*
 * Defines pop-up buttons, the pop-up kinds numbered from 1001, the buy and sell modes, and the
 * operations on reinforcement materials.
 */
namespace Assets.Script.UIView.Popup
{
	public enum 弹框按钮 { 确认, 取消, 重试, max }
	public enum 弹框类型
	{
		错误提示 = 1001,
		确认提示,
		输入弹框,
		物品详情,
		装备物品详情,
		镶嵌物品详情,
		礼包物品详情,
		未知装备详情,
		强化装备材料,
		开启插槽1,
		开启插槽2,
		注册账号,
		死亡复活,
		买卖物品,
		创建房间,
		加入房间,
		邀请加入房间,
		房间分配模式,
		队长分配选人,
		场景对象列表,
		NPC功能列表,
		玩家功能列表,
		更多玩家列表,
		更多任务列表,
		NPC对话气泡,
		选择玩家,
		状态列表,
		换线列表,
		寻路追踪,
		副本详情,
		音乐设置,
		药品设置,
		获得物品,
		聊天表情,
		聊天频道,
		/// <summary>
		/// Set explicitly to 1037 while 聊天频道 ends the run at 1035, so 1036 is unused and later
		/// members continue from 1038.
		/// </summary>
		欢迎 = 1037,
		联系客服,
		购买副本次数,
		公告,
		小助手,
		修炼,
		角色装备详情,
		NPC自动对话气泡,
		擂台设置,
		玩家对话气泡,
		擂台规则,
		max,
	}
	public enum 物品买卖类型
	{
		背包卖出,
		商城买入,
		商店买入,
		荣誉商店买入,
		邮寄物品,
		max,
	}
	public enum 强化材料操作类型
	{
		分解,
		max,
	}
}
