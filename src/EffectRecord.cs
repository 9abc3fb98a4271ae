/*
 * Holds the settings for one named effect: prefab, attach point, offset, detach, auto-play and
 * loop flags. It also holds the pooled instances and the effect now playing.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class EffectRecord
{
	[HideInInspector]
	public class EffectData
	{
		public GameObject EffectGo;
		public IActivateableEffect Effect;
	}
	
	public string Name;
	public GameObject EffectGoPrefab;
	
	[HideInInspector]
	public Transform AttachPoint;
	
	public string AttachPointName;
	public bool DetachFromPointAtEmit;
	public bool IgnoreAttachPointRotationOnDetach;
	public Vector3 Offset;
	public bool PlayAutomatically;
	public bool Loop;
	
	public int NumEffectsInPool = 1;
	
	public Queue<EffectData> EffectPool { get; set; }
	
	[HideInInspector]
	public IActivateableEffect mPlayingEffect;
}
