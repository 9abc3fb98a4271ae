using UnityEngine;

public class ActivateMainMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Runs once when the object starts. The Onslaught instance must already exist.
		Onslaught.Instance.ActivateMainMenu();
	}
}
