using UnityEngine;

[RequireComponent(typeof(Collider))]
public class FlyingEyesTrigger : MonoBehaviour, IMustReset, ICheckPointSupport
{
	// Use this for initialization
	void Start ()
    {
        // Collects every FlyingEyesController under this trigger's parent, including siblings'
        // children; requires a parent.
        mFlyingEyes = gameObject.transform.parent.GetComponentsInChildren<FlyingEyesController>();
	}

    //Reactivate FlyingEyesTrigger and its FlyingEyesControllers
    public void Reset()
    {
        // Re-enables the collider so the trigger can fire again, and returns every eye to rest.
        gameObject.GetComponent<Collider>().enabled = true;

        foreach (FlyingEyesController eyes in mFlyingEyes)
        {
            eyes.Reset();
        }
    }
	
    int mFlyDistance = 40;
    // Make FlyingEyesControllers fly when onTrigger entered
    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            for (int i = 0; i < mFlyingEyes.Length; ++i)
            {
                FlyingEyesController fe = mFlyingEyes[i];
                // The trigger's speed overrides each eye's own speed at launch.
                fe.Speed = this.mFlyingSpeed;
                // Each eye flies mFlyDistance units along its own forward, not toward the player.
                fe.FlyTo(fe.transform.position + fe.transform.forward * mFlyDistance);
            }
            // Disabled after the first player entry so the eyes launch once until Reset.
            gameObject.GetComponent<Collider>().enabled = false;
        }
    }

    public float mFlyingSpeed = 1.5f;

    FlyingEyesController[] mFlyingEyes;

    // Checkpointing
    struct CheckPointData
    {
        public bool mActive;
        public bool mSaved;
        public bool mColliderEnabled;
    };

    CheckPointData mCheckPointData;

    // Called when the checkpoint delegate is called to restore the saved data.
    public void OnCheckPointRestore()
    {
        if (mCheckPointData.mSaved)
        {
            // Restores the active state and the collider's enabled flag.
            gameObject.SetActive(mCheckPointData.mActive);
            gameObject.GetComponent<Collider>().enabled = mCheckPointData.mColliderEnabled;
        }
    }

    // Called when a checkpoint delegate is called to save the data.
    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved  = true;
        mCheckPointData.mActive = gameObject.activeSelf;
        mCheckPointData.mColliderEnabled = gameObject.GetComponent<Collider>().enabled;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 1);
        // Draws the 40-unit flight path from this trigger's own forward in the editor.
        Gizmos.DrawLine(transform.position, transform.position + mFlyDistance * transform.forward);
    }
}
