// handy script that fades the alpha in/stay/fades it out. Use on particle trail renderers

[System.Serializable]
public partial class SM_trailFade : UnityEngine.MonoBehaviour
{
	
	// Use this for initialization
	public SM_trailFade ()
	{
		this.fadeInTime = 0.1f;
		this.stayTime = 1f;
		this.fadeOutTime = 0.7f;
	}
	
	public override void  Start ()
	{
		// The trail starts at full alpha; the first Update then sets it to the fade-in fraction.
		this.thisTrail.material.SetColor("_TintColor", new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1));
		
		// Clamping keeps the fade-in division below from dividing by zero or a near-zero time.
		if (this.fadeInTime < 0.01f) {
			this.fadeInTime = 0.01f;
		}
		this.percent = this.timeElapsed / this.fadeInTime;
	}
	
	public override void  Update ()
	{
		this.timeElapsed += UnityEngine.Time.deltaTime;
		if (this.timeElapsed <= this.fadeInTime) {
			// With fadeInTime 0.1, at 0.05 seconds alpha is 0.5.
			this.percent = this.timeElapsed / this.fadeInTime;
			this.thisTrail.material.SetColor("_TintColor", new UnityEngine.Color(0.5f, 0.5f, 0.5f, this.percent));
		}
		if (this.timeElapsed > this.fadeInTime && this.timeElapsed < this.fadeInTime + this.stayTime) {
			this.thisTrail.material.SetColor("_TintColor", new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1));
		}
		// With the defaults this fade-out window runs from 1.1 to 1.8 seconds; after it no branch
		// runs, so the last alpha set stays.
		if (this.timeElapsed >= this.fadeInTime + this.stayTime && this.timeElapsed < this.fadeInTime + this.stayTime + this.fadeOutTime) {
			// A separate counter starts at zero when fading out begins, so alpha falls from 1 to 0
			// over fadeOutTime.
			this.timeElapsedLast += UnityEngine.Time.deltaTime;
			// With fadeOutTime 0.7, 0.35 seconds into the fade-out gives alpha 0.5.
			this.percent = 1 - this.timeElapsedLast / this.fadeOutTime;
			this.thisTrail.material.SetColor("_TintColor", new UnityEngine.Color(0.5f, 0.5f, 0.5f, this.percent));
		}
	}
}
