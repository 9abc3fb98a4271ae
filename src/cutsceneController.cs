using UnityEngine;

/// <summary>
/// Raises a one-shot flag when the Player tag enters this trigger. The flag is consumed on the next
/// Update.
/// </summary>
public class cutsceneController : MonoBehaviour {

    // Cutscene activation
    private bool mActivated;

    // Enemy Spawn Manager
    private enemySpawnManager mEnemySpawnManager;

    // Transform
    private Transform mTransform;

    // Use this for initialization
    void Start()
    {
        // This object must have a parent, since the spawn manager is searched under
        // transform.parent.
        mTransform = transform;

        // Find enemy spawn manager
        mEnemySpawnManager = mTransform.parent.GetComponentInChildren<enemySpawnManager>();
        if (mEnemySpawnManager == null)
        {
            Debug.Log("Enemy Spawn Manager not found! Make sure this cutscene controller depends on an enemy spawn manager.");
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (mActivated)
        {
            Debug.Log("Cutscene activated");
            // Clearing the flag makes each entry log only once.
            mActivated = false;
        }
	}

    // When the player is in the area, trigger cutscene
    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            mActivated = true;
        }
    }
}
