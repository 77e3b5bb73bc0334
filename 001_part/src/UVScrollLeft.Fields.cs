// The field of UVScrollLeft that the editor set.
public partial class UVScrollLeft
{
	public float scrollSpeed;
}
