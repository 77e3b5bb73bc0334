[System.Serializable]
public partial class SM_moveThis : UnityEngine.MonoBehaviour
{
	// Use this for initialization
	public SM_moveThis ()
	{
		// Defaults move the object up one unit per second along Y and along its own axes rather
		// than the world's.
		this.translationSpeedY = 1;
		this.local = true;
	}
	
	public override void  Update ()
	{
		if (this.local == true)
			this.transform.Translate(new UnityEngine.Vector3(this.translationSpeedX, this.translationSpeedY, this.translationSpeedZ) * UnityEngine.Time.deltaTime);
		// With local off, the same per-second speeds act along world axes, so the object's
		// rotation doesn't change the direction.
		if (this.local == false)
			this.transform.Translate(new UnityEngine.Vector3(this.translationSpeedX, this.translationSpeedY, this.translationSpeedZ) * UnityEngine.Time.deltaTime, UnityEngine.Space.World);
	}
}
