/*
 * Spins its object continuously at the set degrees per second around each axis. The speeds are
 * read once in Start, so later changes have no effect.
 */
using UnityEngine;

public class SELLEZO_rotateThis : MonoBehaviour {
	
	public float rotationSpeedX = 90.0f;
	public float rotationSpeedY=0;
	public float rotationSpeedZ=0;
	
	Transform mCacheTrans;
	Vector3 rotationVector=Vector3.zero;
	// Use this for initialization
	void Start () {
		mCacheTrans=transform;
		rotationVector = new Vector3(rotationSpeedX,rotationSpeedY,rotationSpeedZ);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(null!=mCacheTrans)
		{
		    mCacheTrans.Rotate(rotationVector * Time.deltaTime);
		}
	}
}
