// a handy script that rotates the object it is attached to

[System.Serializable]
public partial class SM_rotateThis : UnityEngine.MonoBehaviour
{
	// Use this for initialization
	public SM_rotateThis ()
	{
		this.rotationSpeedX = 90.0f;
		this.rotationVector = new UnityEngine.Vector3(this.rotationSpeedX, this.rotationSpeedY, this.rotationSpeedZ);
	}
	
	public override void  Update ()
	{
		this.transform.Rotate(new UnityEngine.Vector3(this.rotationSpeedX, this.rotationSpeedY, this.rotationSpeedZ) * UnityEngine.Time.deltaTime);
	}
}
