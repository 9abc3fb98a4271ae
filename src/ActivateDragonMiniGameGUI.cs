using UnityEngine;

//this script should run and display button at the start of each scene containing the dragon minigame. 
public class ActivateDragonMiniGameGUI : MonoBehaviour {

	void Start () {
		// This runs once, when the scene starts.
		Onslaught.Instance.ActivateDragonMiniGameGUI ();
	}
	
}
