/*
 * Three hit kinds, beAttack 0, beClobber 1 and totalClobber 2, with max at 3.
 */
namespace Assets.Script.Objects.Characters
{
	public enum SkillAttackType
	{
		beAttack = 0,
		beClobber,
		totalClobber,
		max,
	}
}
