/*
 * Starts a clip on the first child Animation at startup, optionally from a random point between
 * one eighth and seven eighths of its length.
 */
using UnityEngine;

public class AnimationAutoStart : MonoBehaviour
{
	public AnimationClip animationClip;
	public bool bRandomizeStartOffset = false;

	private void Start ()
	{
		Animation animation = GetComponentInChildren<Animation>();
		if(bRandomizeStartOffset == true)
			animation[animationClip.name].time = Random.Range(animationClip.length / 8, animationClip.length*7/8);
		
		animation.Play(animationClip.name);	
	}
}
