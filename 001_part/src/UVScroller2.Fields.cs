// The fields of UVScroller2: the speeds and material slot that the editor set (its constructor gives the defaults), and the offsets it has run.
public partial class UVScroller2
{
	public int targetMaterialSlot;
	public float speedX;
	public float speedY;
	public float speedX2;
	public float speedY2;
	private float timeWentX;
	private float timeWentY;
	private float timeWentX2;
	private float timeWentY2;
}
