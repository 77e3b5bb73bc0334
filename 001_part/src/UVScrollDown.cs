[System.Serializable]
public partial class UVScrollDown : UnityEngine.MonoBehaviour
{
	public override void  Update ()
	{
		// Calculate the current offset
		var offset = UnityEngine.Time.time * this.scrollSpeed;
		   
		// Apply the offset to the material
		this.renderer.material.SetTextureOffset("_MainTex", new UnityEngine.Vector2(0, -offset));
	}
}
