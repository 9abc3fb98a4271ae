/*
 * Spawns the player and chapter actors listed in mInstantiateList through the resource manager in
 * Awake, stores them on the active chapter, then disables itself. The player's costume and weapon
 * come from the current save slot when persistent data is valid and a save file exists, otherwise
 * from fixed defaults. InstantiateAmira creates the model and weapon, and SetupAmira attaches the
 * weapon to a hand bone, links the controllers and effect managers, and copies saved state onto
 * the player.
 */
using UnityEngine;

public class ActorInstantiatorController : MonoBehaviour
{
	public enum InstantiateIds
	{
		Amira = 0,
        Baron,    
        Dragonfly,
        Bishop,     
        LadyTombre,     
        WarlordFrore,     
        Cragmore,     
        Dragon,     
    }
	
	[System.Serializable]
	public class InstantiateEntry
	{
		public InstantiateIds mId;
		public Transform Parent;
	}
	
	public InstantiateEntry[] mInstantiateList;
	
	// kinda hacky, but instantiating these guys 'off screen' is difficult due
	// to having to mess with the lightmapping.
	private Vector3 kSpawnPoint = new Vector3(-9999,-9999,-9999);
	
	public void Awake()
	{
		chapterBase activeChapter = Onslaught.Instance.ActiveChapter;
		
		OnslaughtResourceManager resMgr = Onslaught.Instance.ResourceManager;
		
		// loop through entries and instantiate 
		foreach( InstantiateEntry e in mInstantiateList)
		{
			// Baron, Bishop, LadyTombre, WarlordFrore and Cragmore all write activeChapter.Boss,
			// so when several appear in the list the last one is kept.
			switch(e.mId)
			{
				case InstantiateIds.Amira:

					// check for persistent data
					LoadSavePersistentData lspd = Onslaught.Instance.PersistentData;
		
					if(lspd.mValid)
					{
						if(Onslaught.Instance.Options.SaveFileExists)
						{
							// mCurrentSlot indexes mCharacters directly; that slot's mWeapon and
							// mCostume strings are the resource names passed to InstantiateAmira.
							int selectedSlot = lspd.mCurrentSlot;
							
							string weaponName = lspd.mCharacters[selectedSlot].mWeapon;
							
							string costumeName = lspd.mCharacters[selectedSlot].mCostume;

							activeChapter.Player = InstantiateAmira(kSpawnPoint, costumeName, weaponName, e.Parent);
						
							Debug.Log("Instantiating player with weapon " + weaponName);
						}
						else
						{							
							Debug.Log("Instantiating player with weapon Amira_Sword_02");
							// The same default costume and weapon are used on both fallback
							// branches.
							activeChapter.Player = InstantiateAmira(kSpawnPoint, "Amira_Costume2", "Amira_Sword_02", e.Parent);							
						}
					}
					else
					{
						Debug.Log("Instantiating player with weapon Amira_Sword_02");
						activeChapter.Player = InstantiateAmira(kSpawnPoint, "Amira_Costume2", "Amira_Sword_02", e.Parent);
					}

					break;
					
				case InstantiateIds.Baron:
					activeChapter.Boss = resMgr.InstantiateGameObject("Baron", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break;
					
				case InstantiateIds.Dragonfly:
					activeChapter.DragonFly = resMgr.InstantiateGameObject("Dragonfly", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break;
					   
				case InstantiateIds.Dragon:
					activeChapter.DragonTurret = resMgr.InstantiateGameObject("Dragon", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break;
					
				case InstantiateIds.Bishop:
					activeChapter.Boss = resMgr.InstantiateGameObject("ShadowBishop", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break;   	        

				case InstantiateIds.LadyTombre:
					activeChapter.Boss = resMgr.InstantiateGameObject("LadyTombre", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break; 

				case InstantiateIds.WarlordFrore:
					activeChapter.Boss = resMgr.InstantiateGameObject("WarlordFrore", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break; 

				case InstantiateIds.Cragmore:
					activeChapter.Boss = resMgr.InstantiateGameObject("Cragmore", Vector3.zero, Quaternion.identity, e.Parent) as GameObject;
					break; 
								
				default:
					break;
			}
		}
		
		// kill this script once complete
		enabled = false;
	}
	
	private GameObject InstantiateAmira(  Vector3 position, 
											string modelName, 
											string weaponName,
											Transform parent)
	{
		OnslaughtResourceManager resMgr = Onslaught.Instance.ResourceManager;
		
		string resName = modelName;
		
		GameObject go = null;

		// The model is placed at kSpawnPoint; the weapon is created at the origin because
		// SetupAmira re-parents it to the hand bone and zeroes its local offset.
		go = resMgr.InstantiateGameObject(resName, position, Quaternion.identity, parent) as GameObject;
		
		// Spinable's trigger test matches on this tag.
		go.tag = "Player";
		
		GameObject weapon = resMgr.InstantiateGameObject(weaponName, Vector3.zero, Quaternion.identity, parent) as GameObject;
		
		 SetupAmira(go, weapon);
		
		return go;
	}

	
	private void SetupAmira(GameObject amiraGo, GameObject weaponGo)
	{
		// The attach bone is found by a fixed path below the model's first child, so renaming any
		// bone on that path leaves the weapon unattached and only logs an error.
		Transform weaponTransform = amiraGo.transform.GetChild(0).Find("A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigSpineCATRigSpine1_A/A:CATRigSpine2_A/" +
                                            "A:CATRigSpine3_A/A:CATRigRArmCollarbone_A/A:CATRigRArm1_A/A:CATRigRArm2_A/A:CATRigRArmPalm_A/A:Attach_Weapon");
        
		if( weaponTransform != null)
		{
			// attach weapon
			weaponGo.transform.parent = weaponTransform;
            weaponGo.transform.localPosition = Vector3.zero;
            weaponGo.transform.localRotation = Quaternion.identity;
			
			WeaponController wepCont = weaponGo.GetComponent<WeaponController>();
			
			// pass owner weapon controller
			wepCont.mOwnerTransform = amiraGo.transform;
			wepCont.mAttachPointName = weaponTransform.name;			
		}
		else
		{
			Debug.LogError("Failed to find weapon attach point 'Amira_Weapon'");
		}

		// reference weapon by Amira
		amiraController amiraCont = amiraGo.GetComponent<amiraController>();
		// Assigned even when the lookup failed, in which case the controller receives null.
		amiraCont.WeaponTransform = weaponTransform;
		
		// The names of the spawned objects are passed here, not the requested resource names.
		amiraCont.SetupWeaponArmorParameters(weaponGo.name, amiraGo.name);
	
		// if the weapon has an effect manager, make it the child of Amira's effect manager
		EffectManager weaponEffectManager = weaponGo.GetComponentInChildren<EffectManager>();
		
		if( weaponEffectManager != null )
		{
			EffectManager amiraEffect = amiraGo.GetComponent<EffectManager>();
			
			// Only the first EffectManager found on the weapon or its children becomes the child;
			// a missing manager on Amira only logs an error.
			if( amiraEffect != null)
				amiraGo.GetComponent<EffectManager>().Child = weaponEffectManager;
			else
				Debug.LogError("No 'EffectManager' component found on Amira's prefab - effects will not work correctly");
		}
		
		LoadSavePersistentData lspd = Onslaught.Instance.PersistentData;
		
		if(lspd.mValid)
		{
			// Runs after weapon setup, so the persistent data is copied onto the character with
			// its weapon already attached.
			Onslaught.Instance.CopyPersistentDataToGame(amiraGo);
		}
		
	}	
}
