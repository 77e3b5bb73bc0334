/*
 * Enumerates NPC dialogue triggers, and the choice between pathfinding and tracking.
 */
using UnityEngine;
namespace Assets.Script.UIView.Popup
{
	public enum NPC对话类型
	{
		NPC主动,
		NPC自动,
		任务,
		桥段,
		max,
	}
	public enum 寻路追踪类型
	{
		寻路,
		追踪,
		max,
	}
}
