/*
 * Keeps a serialized list of prefabs without duplicates and registers or unregisters all of them
 * with the game's resource manager. PrefabManagerController creates an empty list asset when none
 * is assigned, loads it on Awake and unloads it on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : ScriptableObject {
	[SerializeField] private List<GameObject> mPrefabs = new List<GameObject>();

	public List<GameObject> Prefabs {
		get { return mPrefabs; }
	}
	
	public bool Add(GameObject prefab) {
		// Duplicates are detected by reference with Unity's == on GameObject, so adding the same
		// prefab twice returns false and leaves the list unchanged.
		if (Find(prefab)) {
			return false;
		}
		
		mPrefabs.Add(prefab);
		return true;
	}
	
	public bool Remove(GameObject prefab) {
		return mPrefabs.Remove(prefab);
	}
	
	public bool Find(GameObject prefab) {
		foreach (GameObject go in mPrefabs) {
			if (go == prefab) {
				return true;
			}
		}
		
		return false;
	}
	
	public void Load() {
		foreach (GameObject prefab in mPrefabs) {
			Onslaught.Instance.ResourceManager.AddResource(prefab);
		}
	}
	
	public void Unload() {
		if (Onslaught.Instance != null && Onslaught.Instance.ResourceManager != null) {
			foreach (GameObject prefab in mPrefabs) {
				Onslaught.Instance.ResourceManager.RemoveResource(prefab);
			}
		}
	}
}

[System.Serializable]
public class PrefabManagerController : MonoBehaviour {
	[SerializeField]
	private PrefabManager mPrefabManager;
	
	public PrefabManager PrefabManager {
		get { return mPrefabManager; }
		set { mPrefabManager = value; }
	}
	
	void Awake() {
		Initialize();
		
		mPrefabManager.Load();
	}
	
	public void Initialize() {
		if (mPrefabManager == null) {
			mPrefabManager = ScriptableObject.CreateInstance<PrefabManager>();
		}
	}
	
	void OnDestroy() {
		mPrefabManager.Unload();
	}
}
