// The fields of SM_trailFade: the fade times that the editor set (its constructor gives the defaults), the trail it tints, and its clock.
public partial class SM_trailFade
{
	public float fadeInTime;
	public float stayTime;
	public float fadeOutTime;
	public UnityEngine.TrailRenderer thisTrail;
	private float timeElapsed;
	private float timeElapsedLast;
	private float percent;
}
