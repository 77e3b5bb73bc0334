// The fields of SM_moveThis that the editor set (its constructor gives the defaults).
public partial class SM_moveThis
{
	public float translationSpeedX;
	public float translationSpeedY;
	public float translationSpeedZ;
	public bool local;
}
