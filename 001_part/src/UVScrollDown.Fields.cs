// The field of UVScrollDown that the editor set.
public partial class UVScrollDown
{
	public float scrollSpeed;
}
