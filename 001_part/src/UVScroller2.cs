[System.Serializable]
public partial class UVScroller2 : UnityEngine.MonoBehaviour
{
	
	public UVScroller2 ()
	{
		// Defaults scroll both textures along Y at half a UV unit per second.
		this.speedY = 0.5f;
		this.speedY2 = 0.5f;
	}
	
	public override void  Start ()
	{
	}
	
	public override void  Update ()
	{
		// Offsets are summed each frame, so changing a speed while running continues from the
		// current offset without a jump.
		this.timeWentY += UnityEngine.Time.deltaTime * this.speedY;
		this.timeWentX += UnityEngine.Time.deltaTime * this.speedX;
		this.timeWentY2 += UnityEngine.Time.deltaTime * this.speedY2;
		this.timeWentX2 += UnityEngine.Time.deltaTime * this.speedX2;
		// Only the material in targetMaterialSlot is scrolled, with independent offsets for its
		// main and cutout textures.
		this.renderer.materials[this.targetMaterialSlot].SetTextureOffset("_MainTex", new UnityEngine.Vector2(this.timeWentX, this.timeWentY));
		this.renderer.materials[this.targetMaterialSlot].SetTextureOffset("_Cutout", new UnityEngine.Vector2(this.timeWentX2, this.timeWentY2));
	}
}
