/*
 * Instantiates each trail prefab under this object, tints and scales it, and keys it by prefab
 * name so SetTrail can switch to one by id. Start must run before SetTrail, which also toggles the
 * weapon's own collider so a mesh-collider trail and the default collider don't both report hits;
 * DeactivateActiveTrail hides the current trail and forgets it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponTrailManager : MonoBehaviour 
{
	private Dictionary<string, WeaponTrailController> mTrailDictionary = new Dictionary<string,WeaponTrailController>();
	private WeaponTrailController mCurrentTrail;
	
	private WeaponController mWeaponController;
	private Collider mDefaultCollider;
	
	private Transform mTransform;

	public List<GameObject> trailPrefabs;

	public Color trailColor = Color.white;
	public float trailScale = 1f;
	
	private void Start()
	{
		mTransform = transform;
		
		// Searches the parent and its descendants for the first WeaponController; its collider
		// becomes the default hit detector.
		mWeaponController = mTransform.parent.GetComponentInChildren<WeaponController>();
		mDefaultCollider = mWeaponController.GetComponent<Collider>();
		
		for (int i = 0; i < trailPrefabs.Count; i++)
		{
			GameObject prefab = trailPrefabs[i];
			
			GameObject trailObj = Instantiate(prefab) as GameObject;
			trailObj.name = prefab.name;
			
			trailObj.name = prefab.name;
			trailObj.transform.parent = transform;
			
			WeaponTrailController controller = trailObj.GetComponent<WeaponTrailController>();
			if ( controller != null )
			{
				// The color is set on the shared material, so every renderer using that material
				// shows it.
				Material m = controller.GetComponentInChildren<Renderer>().sharedMaterial;
				if ( m.HasProperty ( "_TrailColor" ) )
				{
					m.SetColor ( "_TrailColor", trailColor );
				}
				else
				{
					Debug.LogError ( "Trail object: " + trailObj.name + " doesn't use the OnslaughtWeaponTrail material!" );
				}
			
				// Find the actual trail object and adjust the scale.
				controller.gameObject.transform.localScale = new Vector3( trailScale, 1f, trailScale );
				
				// Dictionary.Add throws on a repeated key, so trail prefab names must be unique.
				mTrailDictionary.Add(trailObj.name, controller);
			}
			else
			{
				Debug.LogError ( "WeaponTrailController not found on gameobject : " + trailObj.name + "! Add WeaponTrailControllers in your trail prefabs and try again." );
			}
		}
	}
	
	public void SetTrail(string trailId, float duration)
	{
		// On a miss, TryGetValue leaves mCurrentTrail null, so the error branch runs.
		mTrailDictionary.TryGetValue(trailId, out mCurrentTrail);
		if (mCurrentTrail != null)
		{
			mCurrentTrail.Duration = duration;
			
			// If the trail is a mesh collider prefab then disable
			// the default hit detector since they will conflict.
			if (mCurrentTrail.IsMeshCollider)
			{
				mDefaultCollider.enabled = false;
			}
			else
			{
				mDefaultCollider.enabled = true;
			}
		
			mCurrentTrail.Activate();	
		}
		else
		{
			Debug.LogError("Trail " + trailId + " not found!");
		}
	}
	
	public void DeactivateActiveTrail()
	{
		if (mCurrentTrail != null)
		{
			mCurrentTrail.Deactivate(true);
			mCurrentTrail = null;
		}		
	}
}
