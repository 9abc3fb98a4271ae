/*
 * Runs an electric barrier that alternates between on and off phases and zaps characters crossing
 * its trigger. Start caches one arc per child, shuffles their firing order and starts Activate.
 * Activate and Deactivate start each other in turn, toggle the collider, and wait durations taken
 * cyclically from enableDisableSequence. While the wall is on, Pick fires one arc, a pooled spark
 * and a thunder sound every delay seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Collider))]
public class ElectricWallController : MonoBehaviour {

	public float delay = 0.15f;
	public float[] enableDisableSequence;
	private RandomSequence randomSequence = new RandomSequence();

	private int enabledDisabledIndex = 0;
	private int arcCount = 0;
	
	private struct Arc
	{
		public ParticleSystem arcParticleSystem;
		public ParticleSystem shadowParticleSystem;
		public Transform sparkPoint;
	}
	
	private static class SoundEffectBags
	{
		public static string[] Thunder = new string[]{"sfx_LightningTrapActivate_Small", "sfx_LightningTrapActivate"};
	}
	
	private Arc[] arcCache;
	
	private ObjectPool sparkPool;
	
	private void Awake() {
		// The spark pool comes from the active chapter, so a chapter must be active when this
		// object wakes.
		sparkPool = Onslaught.Instance.ActiveChapter.GetPoolManager().GetPool("Spark");
	}


	// Use this for initialization
	public void Start () {
		
		this.arcCount = this.gameObject.transform.childCount;
		this.arcCache = new Arc[this.arcCount];
		for (int i = 0; i<this.arcCount; i++) {
			GameObject child = this.gameObject.transform.GetChild(i).gameObject;
			
			// Each child is expected to hold a ParticleSystem and to have a first child with a
			// second ParticleSystem; a child named SparkPoint is optional.
			this.arcCache[i].arcParticleSystem = child.GetComponent<ParticleSystem>();
			
			GameObject dupModel = child.transform.GetChild(0).gameObject;
			this.arcCache[i].shadowParticleSystem = dupModel.GetComponent<ParticleSystem>();
			
			this.arcCache[i].sparkPoint = child.transform.FindChild("SparkPoint");
		}
		
		this.randomSequence.Initialize(this.arcCount);
		
		this.StartCoroutine("Activate");
	}

	float NextInSequence()
	{
		float delay = this.enableDisableSequence[this.enabledDisabledIndex];
		// Wraps around: with a sequence of [2, 1], the phases last 2 s on, 1 s off, 2 s on, and so
		// on, starting with on.
		this.enabledDisabledIndex = (this.enabledDisabledIndex + 1) % this.enableDisableSequence.Length;
		return delay;
	}
	
	int PickRandom() {
		return this.randomSequence.Next();
	}

   	IEnumerator Pick()
	{
		int currentIndex = this.PickRandom();
		this.arcCache[currentIndex].arcParticleSystem.Emit (1);
		this.arcCache[currentIndex].shadowParticleSystem.Emit (1);
		
		Transform sparkPoint = this.arcCache[currentIndex].sparkPoint;
		
		// Emit effect
		if (sparkPoint != null) {
			GameObject go = this.sparkPool.GetPoolItem(null);
	        
		    go.transform.position = sparkPoint.position;
		    go.transform.localRotation = sparkPoint.localRotation;
			go.GetComponent<effectInstanceManager>().Activate(false);
		}
		
		AudioManager audio_manager = this.gameObject.GetComponentInChildren<AudioManager>();
		if(audio_manager != null) {
			audio_manager.PlayRandomSoundEffect(SoundEffectBags.Thunder);
		}
		
		yield return new WaitForSeconds(this.delay);
		// Pick restarts itself by name, and StopCoroutine("Pick") in Deactivate can only stop
		// coroutines that were started by a string name.
		this.StartCoroutine("Pick");
	}

	IEnumerator Activate()
	{
		collider.enabled = true;
		this.StartCoroutine("Pick");
		yield return new WaitForSeconds(this.NextInSequence());
		this.StartCoroutine("Deactivate");
	}

	IEnumerator Deactivate()
	{
		collider.enabled = false;
		this.StopCoroutine("Pick");
		yield return new WaitForSeconds(this.NextInSequence());
		this.StartCoroutine("Activate");
	}
	
	protected void Zap(GameObject go)
	{
		// Wall damage is fixed at 75, directed opposite the victim's facing.
		damageParams damage = default(damageParams);
		damage.mDamageAmount = 75;
		damage.mDamageFlags = 0x00024002;
		damage.mDamageDirection = -go.transform.forward;
		go.SendMessageUpwards("DamageMessage", damage, SendMessageOptions.DontRequireReceiver);
	}
	
	protected void OnTriggerEnter(Collider other)
	{
		// Only CharacterController colliders are hit, and only a player entering raises the hazard
		// count.
		if(other is CharacterController)
		{
			if (other.CompareTag("Player")){
				Onslaught.Instance.IncrementHazardCount();
			}
			Zap(other.gameObject);	
		}
	}
	
	protected void OnTriggerExit(Collider other)
	{
		if(other is CharacterController)
		{
			// Leaving the wall zaps again, so crossing it deals damage twice.
			Zap(other.gameObject);	
		}
	}
	
	// Utility classes
	private class RandomSequence
	{
		private int[] sequence;
		private int count;
		private int currentSelection;
		
		public RandomSequence() {}
		
		public void Initialize(int c)
		{
			this.count = c;
			this.currentSelection = 0;
			this.sequence = new int[this.count];
			
			// Set up the linear list.
			for(int i=0; i<this.count; i++) {
				this.sequence[i] = i;	
			}
			
			// Shuffle.
			for(int i=0; i<this.count; i++) {
				// Fisher-Yates shuffle: each slot swaps with a random slot at or after it, since
				// the int Random.Range excludes its upper bound.
				int swap = Random.Range(i, this.count);
				int tmp = this.sequence[swap];
				this.sequence[swap] = this.sequence[i];
				this.sequence[i] = tmp;
			}
		}
		
		public int Next()
		{
			// Advances before reading, so the first call returns sequence[1]. For example, [2,0,1]
			// yields 0, 1, 2, 0 and then repeats that fixed order.
			this.currentSelection = (this.currentSelection + 1) % this.count;
			return this.sequence[this.currentSelection];
		}	
	}
}
