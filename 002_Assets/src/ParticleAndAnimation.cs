/*
 * On start, restarts every particle system and legacy animation under this object, inactive ones
 * included, to play once. Two context-menu commands switch all of them between looping and
 * single-shot play.
 */
using UnityEngine;

public class ParticleAndAnimation : MonoBehaviour
{
	//Use this for initialization
	void Start()
	{
		PlayOnce();
	}

	[ContextMenu("Play Loop")]
	public void PlayLoop()
	{
		foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.loop = true;
			ps.Play();
		} 

		foreach(Animation an in GetComponentsInChildren<Animation>(true))
		{
			an.wrapMode = WrapMode.Loop;
			an.Play();
		} 
	}

	[ContextMenu("Play Once")]
	public void PlayOnce()
	{
		foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.loop = false;
			ps.Play();
		} 

		foreach(Animation an in GetComponentsInChildren<Animation>(true))
		{
			an.wrapMode = WrapMode.Once;
			an.Play();
		} 
	}
}
