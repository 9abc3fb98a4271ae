/*
 * Keeps named pools of pre-made effect objects and plays them by name. Start builds one queue per
 * EffectRecord, parents each instance to an attach point or to the active chapter, and wraps it in
 * an IActivateableEffect adapter; it then starts or stops each record by its PlayAutomatically
 * flag. Emit, EmitDetached, Stop and Detach find a record by name and rotate its queue, so calls
 * reuse the oldest instance, and Emit and Stop pass names they don't know to Child. OnEnable and
 * OnDisable replay or stop effects only after Start has set mInitialized, and OnDestroy destroys
 * the pooled instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour
{
	public delegate void OnEffectsInstantiated();
	/// <summary>
	/// Invoked once at the end of Start, after all pools exist.
	/// </summary>
	public OnEffectsInstantiated mOnEffectsInstantiatedCallback;
	
	/// <summary>
	/// Name-to-record index filled in Start; if two records share a Name, the later one wins.
	/// </summary>
	private Dictionary<string, EffectRecord> mEffectLookup = new Dictionary<string, EffectRecord>();
	public EffectRecord[] Effects;
	
	private bool mInitialized = false;
	
	/// <summary>
	/// Receives Emit and Stop calls for names this manager has no record of, so managers can be
	/// chained.
	/// </summary>
	public EffectManager Child
	{
		get;
		set;
		
	}
	
	/// <summary>
	/// Runs as a coroutine but finishes in one frame, since nothing yields before the final yield
	/// break.
	/// </summary>
	IEnumerator Start()
	{
		if (Effects != null)
		{
			foreach (EffectRecord er in Effects)
			{
				mEffectLookup[er.Name] = er;
				
				if (er.EffectGoPrefab == null)
				{
					Debug.LogError("Prefab missing for effect: " + er.Name);
					continue;
				}
				
				// Fill pool
				er.EffectPool = new Queue<EffectRecord.EffectData>(er.NumEffectsInPool);
				// Raised to at least one so each record with a prefab gets an instance; a setting
				// of 0 becomes 1.
				er.NumEffectsInPool = er.NumEffectsInPool < 1 ? 1 : er.NumEffectsInPool;
				
				// fill in pool
				for (int i = 0; i < er.NumEffectsInPool; i++)
				{
					GameObject go = Instantiate(er.EffectGoPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					EffectRecord.EffectData ed = new EffectRecord.EffectData();
					ed.EffectGo = go;
					
					// Attach effect instance as child of attach point
					if (er.AttachPointName.Length > 0)
					{	
						// The attach point is matched by exact name, first against this object and
						// then against its children, and the first match wins. The search runs
						// again for each pooled instance.
						if (transform.name.CompareTo(er.AttachPointName) == 0) {
							er.AttachPoint = transform;
						} else {
							Transform[] childTransforms = GetComponentsInChildren<Transform>();
							
							foreach (Transform child in childTransforms) 
							{
								if (child.transform.name.CompareTo(er.AttachPointName) == 0) 
								{
									er.AttachPoint = child.transform;
									break;
								}
							}
						}
						
						if (er.AttachPoint != null)
						{
							// Using Offset as the local position keeps the idle instance following
							// the attach point.
							go.transform.parent = er.AttachPoint;
							go.transform.localPosition = er.Offset;
							go.transform.localRotation = Quaternion.identity;
						} else  {
							Debug.LogError(string.Format("Couldn't locate effect attach point '{0}", er.AttachPointName));
						}
					} else {
						// Without an attach point name, the instance sits under the active
						// chapter's transform, or at scene root if there is no active chapter.
						go.transform.parent = Onslaught.Instance.ActiveChapter ? Onslaught.Instance.ActiveChapter.transform : null;
						go.transform.localPosition = er.Offset;
						go.transform.localRotation = Quaternion.identity;
					}
					
					// Setup EffectInstanceManager/Particle Effect components
					if (go.GetComponent<ParticleEmitter>())
					{
						LegacyActivateableEffectAdapter pea = new LegacyActivateableEffectAdapter(go.GetComponent<ParticleEmitter>());
						ed.Effect = pea;	
					} else if (go.GetComponent<ParticleSystem>()) {
						ShurikenActivateableEffectAdapter sea = new ShurikenActivateableEffectAdapter(go.GetComponent<ParticleSystem>());
						ed.Effect = sea;
					} else {
						foreach (Component cmp in go.GetComponents<Component>())
						{
							if (cmp is IActivateableEffect)
							{
								ed.Effect = cmp as IActivateableEffect;
								break;
							}
						}
					}
					
					// Adapters are tried in order: legacy ParticleEmitter, then Shuriken
					// ParticleSystem, then the first component implementing IActivateableEffect.
					// If none matches, Effect stays null and the instance is still queued.
					if (ed.Effect == null)
					{
						Debug.LogError("IActivateable Effect component not found for effect gameobject " + 
							ed.EffectGo.name + "! Make sure there is an effect instance manager attached on the game object if it doesn't have particle in it");
					}
					
					er.EffectPool.Enqueue(ed);
				}
			}

			foreach (EffectRecord er in Effects)
			{
				if (er.PlayAutomatically)
					Emit(er.Name, er.Loop);
				else
					Stop(er.Name, true);
			}
		}
		
		mInitialized = true;
		
		if (mOnEffectsInstantiatedCallback != null)
			mOnEffectsInstantiatedCallback();
		
		yield break;
	}
	
	/// <summary>
	/// Plays every pooled instance once far above the scene, at y 9999.9, then stops and clears
	/// them all half a second later.
	/// </summary>
	IEnumerator WarmUpEffects()
	{
		yield return new WaitForSeconds(0.5f);
		
		foreach(EffectRecord er in Effects)
		{
			// Calling EmitDetached Count times cycles the queue once, so each instance is
			// activated a single time.
			for (int i = 0; i < er.EffectPool.Count; ++i)
			{
				EmitDetached(er.Name, new Vector3(0, 9999.9f, 0), Quaternion.identity, false);
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		foreach(EffectRecord er in Effects)
		{
			Stop(er.Name, true);
		}
	}
	
	/// <summary>
	/// Places the next pooled instance at a world pose, activates it and then calls its Detach.
	/// Unknown names are ignored without reaching Child.
	/// </summary>
	public void EmitDetached(string effect, Vector3 position, Quaternion rotation, bool loop=false)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			if (er.EffectPool.Count == 0)
			{
				Debug.LogError("Effect cannot be emitted because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!");
				return;
			}
			
			// Moving the front instance to the back makes the pool round-robin: with three
			// instances, calls use A, B, C, then A again, restarting whichever is oldest.
			EffectRecord.EffectData ed = er.EffectPool.Dequeue();
			er.EffectPool.Enqueue(ed);
			
			ed.EffectGo.transform.position = position;
			ed.EffectGo.transform.rotation = rotation;
			
			ed.Effect.Activate(loop);
			ed.Effect.Detach();
		}
	}
	
	public void Emit(string effect, bool loop=false)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			if (er.EffectPool.Count == 0)
			{
				Debug.LogError("Effect cannot be emitted because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!");
			}
			
			EffectRecord.EffectData ed = er.EffectPool.Dequeue();
			er.EffectPool.Enqueue(ed);
			
			// Detach and position particle effect independent of parent
			if (er.AttachPoint != null) 
			{
				if (er.DetachFromPointAtEmit) 
				{
					// TransformDirection rotates Offset into the attach point's frame. For
					// example, Offset (0,0,1) on a point turned 90 degrees about Y lands one unit
					// along world +X from it.
					ed.EffectGo.transform.position = er.AttachPoint.position + er.AttachPoint.TransformDirection(er.Offset);
					
					if (!er.IgnoreAttachPointRotationOnDetach) // align with attach point, unless ignore is set
						ed.EffectGo.transform.rotation = er.AttachPoint.rotation;
					else
						ed.EffectGo.transform.rotation = Quaternion.identity;
					
					ed.Effect.Detach(); // effect detaches on emit - unparent and set rotation
				}
				else // DO NOT detach on emit - simply move to point emit is called
				{
					// Re-parents on every emit, so the instance goes back to Offset under the
					// attach point even if it was moved since.
					ed.EffectGo.transform.parent = er.AttachPoint;
					ed.EffectGo.transform.localPosition = er.Offset;
					ed.EffectGo.transform.localRotation = Quaternion.identity;
				}
			} else {
				// move to position and set rotation
				ed.EffectGo.transform.position = gameObject.transform.position + gameObject.transform.TransformDirection(er.Offset);
				ed.EffectGo.transform.rotation = gameObject.transform.rotation;
			}
			
			if (ed.Effect != null)
				ed.Effect.Activate(loop);
		} else if (Child != null) {
			// The loop flag is not passed on; the child emits with loop false.
			Child.Emit(effect, false);
		} else {
			Debug.LogError("Effect with name " +effect + " not found!");
		}
	}
	
	public void Stop(string effect, bool clear=false)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			// Dequeuing and re-enqueuing Count times visits each instance once and leaves the
			// queue in its original order.
			for (int i = 0; i < er.EffectPool.Count; ++i)
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				ed.Effect.Deactivate(clear);
				er.EffectPool.Enqueue(ed);
			}
		} else if (Child != null) {
			Child.Stop(effect, clear);
		} else {
			Debug.LogError("Effect with name " + effect + " not found!");
		}
	}
	
	/// <summary>
	/// Calls Detach on every instance of the record; unknown names are ignored.
	/// </summary>
	public void Detach(string effect)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			if (er.EffectPool.Count == 0)
			{
				Debug.LogError("Effect cannot be detached because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!");
				return;
			}
			
			for (int i = 0; i< er.EffectPool.Count; i++)
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				er.EffectPool.Enqueue(ed);
				ed.Effect.Detach();
			}
		}
	}
	
	public GameObject GetEffectGo(string effect)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			// Peek returns the instance the next Emit will use, without rotating the queue.
			return er.EffectPool.Peek().EffectGo;
		}
		
		return null;
	}
	
	public GameObject GetEffectPrefab(string effect)
	{
		EffectRecord er;
		if (mEffectLookup.TryGetValue(effect, out er))
		{
			return er.EffectGoPrefab;
		}
		
		return null;
	}
	
	/// <summary>
	/// The mInitialized check keeps the first OnEnable, which Unity calls before Start, away from
	/// pools that don't exist yet.
	/// </summary>
	void OnEnable()
	{
		// Start all effects that are supposed to be playing automatically
		if (mInitialized && Effects != null)
		{
			for (int i = 0; i < Effects.Length; ++i)
			{
				EffectRecord er = Effects[i];
				
				if (er.PlayAutomatically)
					Emit(er.Name, er.Loop);
			}
		}
	}

	void OnDisable()
	{
		// Stop all effects that were playing automatically
		if (mInitialized && Effects != null)
		{
			for (int i = 0; i < Effects.Length; ++i)
			{
				EffectRecord er = Effects[i];
				// Every record is stopped and cleared here, not only the automatic ones.
				Stop(er.Name, true);
			}
		}
	}
	
	void OnDestroy()
	{
		// Instances under the chapter or detached elsewhere would outlive this object, so each one
		// is destroyed explicitly.
		foreach (var kvp in mEffectLookup)
		{
			var er = kvp.Value;
			
			while (er.EffectPool.Count > 0)
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				
				if (ed.EffectGo != null)
					Destroy(ed.EffectGo);
			}
		}
	}
}
