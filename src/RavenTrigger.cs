/*
 * Sends every raven under this trigger's parent flying when the player enters. Each one heads to a
 * point 40 units along the trigger's forward from where it sits. The collider is then disabled so
 * the trigger fires once; Reset and checkpoint restore can re-enable it.
 */
using UnityEngine;

public class RavenTrigger : MonoBehaviour, IMustReset, ICheckPointSupport {

    private struct CheckPointData
    {
        public bool mActive;
        public bool mSaved;
        public bool mColliderEnabled;
    }

	private RavenController[] ravens;

	private CheckPointData mCheckPointData;

	// How far ahead the ravens fly when triggered
	private int mFlyDistance = 40;

	void Start ()
	{
		// The search starts from the parent, so ravens on sibling objects are found too; the array
		// is fixed at Start.
		ravens = gameObject.transform.parent.GetComponentsInChildren<RavenController>();
	}

    public void Reset()
    {
        // Reset re-enables the collider, which OnTriggerEnter disabled.
        gameObject.GetComponent<Collider>().enabled = true;

        foreach (RavenController raven in ravens)
        {
            raven.Reset();
        }
    }

	protected void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Player")) {
			for (int i = 0; i < ravens.Length; i++) {
				RavenController raven = ravens[i];
				raven.FlyTo(raven.transform.position + transform.forward * mFlyDistance);
			}

			gameObject.GetComponent<Collider>().enabled = false;
		}
	}

    public void OnCheckPointRestore()
    {
        if (mCheckPointData.mSaved)
        {
            gameObject.SetActive(mCheckPointData.mActive);
            gameObject.GetComponent<Collider>().enabled = mCheckPointData.mColliderEnabled;
        }
    }

    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        // Restore writes both the active state and the collider state back; the ravens are not
        // touched here.
        mCheckPointData.mActive = gameObject.activeSelf;
        mCheckPointData.mColliderEnabled = gameObject.GetComponent<Collider>().enabled;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        // Draws the fly direction and distance in black.
        Gizmos.DrawLine(transform.position, transform.position + mFlyDistance * transform.forward);
    }
}
