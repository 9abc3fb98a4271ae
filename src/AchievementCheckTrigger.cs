/*
 * When a collider tagged Player enters, a flag is set so the next Update asks Onslaught to check
 * the configured achievement and then clears the flag.
 */
using UnityEngine;

public class AchievementCheckTrigger : MonoBehaviour {

	private bool mActivated = false;
	public string mAchievementName = string.Empty;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(mActivated)
		{
			CheckAchievementComplete(mAchievementName);
			mActivated = false;
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player"))
			mActivated = true;
	}

	void CheckAchievementComplete(string name)
	{
		// An empty name is logged as an error and no check is made.
		if(name == string.Empty)
		{
			Debug.LogError("Invalid name in AchievementCheckTrigger! A valid achievement must be enetered");
			return;
		}
		Onslaught.Instance.CheckAchievementComplete(name);
	}
}
