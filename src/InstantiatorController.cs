/*
 * Builds the chapter's player, boss and dragonfly objects from the ids listed in mIds and stores
 * them on the active chapter. Instantiate walks those ids in order. For the player it picks a
 * costume and weapon from the current save slot, or falls back to fixed names. Both
 * InstantiateAmira overloads spawn a body and a weapon and hand them to SetupAmira, which mounts
 * the weapon on the right-hand bone, links the effect managers and applies saved data.
 */
using UnityEngine;

public class InstantiatorController : MonoBehaviour, IInstantiator {

	public enum InstantiateIds {
		Amira,
		Baron,
		Dragonfly
	}
	
	/// <summary>
	/// Ids are handled in array order; listing one twice builds it twice, and the chapter keeps
	/// only the last instance.
	/// </summary>
	public InstantiateIds[] mIds;
	
	public void Instantiate() {
		chapterBase chapter = Onslaught.Instance.ActiveChapter;
		OnslaughtResourceManager resourceManager = Onslaught.Instance.ResourceManager;
		
		foreach(InstantiateIds id in mIds) {
			switch(id) {
			case InstantiateIds.Amira:
				LoadSavePersistentData persistentData = Onslaught.Instance.PersistentData;
				// The saved costume and weapon are used only when the persistent data is valid and
				// a save file exists; otherwise the player gets the fixed costume 2 set.
				if(persistentData.mValid && Onslaught.Instance.Options.SaveFileExists) {
					int currentSlot = persistentData.mCurrentSlot;
					string weaponName = persistentData.mCharacters[currentSlot].mWeapon;
					string costumeName = persistentData.mCharacters[currentSlot].mCostume;
					chapter.Player = InstantiateAmira(Vector3.zero, costumeName, weaponName);
					Debug.Log ("Instantiating player with weapon " + weaponName);
				}
				else {
					Debug.Log ("Instantiating player with weapon Amira_Sword_Costume2");
					chapter.Player = InstantiateAmira(Vector3.zero, "Amira_Costume2", "Amira_Sword_Costume2");
				}
				break;				
			case InstantiateIds.Baron:
				chapter.Boss = resourceManager.InstantiateGameObject("Baron", Vector3.zero, Quaternion.identity, transform) as GameObject;
				chapter.Boss.tag = "Boss";
				break;
			case InstantiateIds.Dragonfly:
				chapter.DragonFly = resourceManager.InstantiateGameObject("Dragonfly", Vector3.zero, Quaternion.identity, transform) as GameObject;
				break;
			}
		}
	}
	
	public GameObject InstantiateAmira(Vector3 position, GameObject amiraPrefab, GameObject weaponPrefab) {
		GameObject amiraGo = Instantiate(amiraPrefab, position, Quaternion.identity) as GameObject;
		amiraGo.tag = "Player";
		// Copying the prefab's name drops the "(Clone)" suffix Unity adds to instantiated copies.
		amiraGo.name = amiraPrefab.name;
        amiraGo.transform.parent = transform;
		
		GameObject weaponGo = Instantiate(weaponPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		weaponGo.name = weaponPrefab.name;
        // This parent holds only for the moment; SetupAmira moves the weapon under the hand bone
        // when that bone is found.
        weaponGo.transform.parent = transform;

		SetupAmira(amiraGo, weaponGo);
		return amiraGo;
	}

    public GameObject InstantiateAmira(Vector3 position, string modelName, string weaponName)
    {
        OnslaughtResourceManager resourceManager = Onslaught.Instance.ResourceManager;

        string amiraPrefab = modelName;
        GameObject amiraGo = null;
        amiraGo = resourceManager.InstantiateGameObject(amiraPrefab, position, Quaternion.identity, transform) as GameObject;
        amiraGo.tag = "Player";
        
        GameObject weaponGo = resourceManager.InstantiateGameObject(weaponName, Vector3.zero, Quaternion.identity, transform) as GameObject;

        SetupAmira(amiraGo, weaponGo);
        return amiraGo;
    }

	private void SetupAmira(GameObject amiraGo, GameObject weaponGo) {
        // The path is resolved under Amira's first child, so the rigged model must be child index
        // 0 of the spawned object and every bone name must match exactly.
        Transform attachmentPoint = amiraGo.transform.GetChild(0).Find("A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigSpineCATRigSpine1_A/A:CATRigSpine2_A/A:CATRigSpine3_A/A:CATRigRArmCollarbone_A/A:CATRigRArm1_A/A:CATRigRArm2_A/A:CATRigRArmPalm_A/A:Attach_Weapon");
		if (attachmentPoint != null) {
            weaponGo.transform.parent = attachmentPoint;
            weaponGo.transform.localPosition = Vector3.zero;
			weaponGo.transform.localRotation = Quaternion.identity;
		}
		else {
			Debug.LogError("Failed to find weapon attach point 'Amira_Weapon'");
		}
		
        amiraGo.GetComponent<amiraController>().WeaponTransform = attachmentPoint;
        // GetComponentInChildren also checks the weapon root itself, so the manager can sit on the
        // root or on any child; Amira's own manager then receives it as Child.
        EffectManager weaponEffectManager = weaponGo.GetComponentInChildren<EffectManager>();
		if (weaponEffectManager != null) {
			EffectManager amiraEffectManager = amiraGo.GetComponent<EffectManager>();
			if(amiraEffectManager != null) {
				amiraGo.GetComponent<EffectManager>().Child = weaponEffectManager;
			}
			else {
				Debug.LogError("No 'EffectManager' component found on Amira's prefab - effects will not work correctly");
			}
		}
		
		// if we have a save file then load in the data for this slot
		LoadSavePersistentData persistentData = Onslaught.Instance.PersistentData;
		if(persistentData.mValid) {
            Onslaught.Instance.CopyPersistentDataToGame(amiraGo);
		}
	}
}
