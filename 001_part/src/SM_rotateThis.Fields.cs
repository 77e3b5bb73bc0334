// The fields of SM_rotateThis that the editor set (its constructor gives the defaults).
public partial class SM_rotateThis
{
	public float rotationSpeedX;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	public UnityEngine.Vector3 rotationVector;
}
