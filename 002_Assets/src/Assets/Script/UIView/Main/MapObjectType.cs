/*
 * Enumerates map object kinds from player at 0, with max last.
 */
namespace Assets.Script.UIView.Main
{
	public enum MapObjectType
	{
		player,
		monster,
		npc,
		hw,
		tp,
		ground,
		wall,
		max,
	}
}
