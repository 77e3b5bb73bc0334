/*
 * Holds no state and does nothing in Awake or Update.
 */
using UnityEngine;

public class Map2DBlock : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
