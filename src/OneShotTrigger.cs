/*
 * Plays every linked AnimatableObject forward when a Player-tagged collider enters, then disables
 * its own collider so it fires once. It can fire again only after a checkpoint restore re-enables
 * the collider and resets the objects.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class OneShotTrigger : MonoBehaviour, ICheckPointSupport {
	public AnimatableObject[] affectedObjects;
	
	protected void Reset () {
		gameObject.GetComponent<Collider>().enabled = true;
		foreach(var trigger in affectedObjects){
			trigger.Reset();
		}		
	}
	
	protected void OnTriggerEnter(Collider other){
		if(other.CompareTag("Player"))
		{
			Play( AnimatableObject.Mode.Forward );
			gameObject.GetComponent<Collider>().enabled = false;
		}
	}
		
	private void Play( AnimatableObject.Mode mode ){
		foreach(var triggered in affectedObjects){
			triggered.Play( mode );
		}
	}
    #region ICheckPointSupport
    private struct CheckPointData
    {
        public bool mActive;
        public bool mSaved;
    }
    private CheckPointData mCheckPointData;

    public void OnCheckPointRestore()
    {
        // If no save has been taken yet, restore always resets. After a save, it resets only if
        // the collider was still enabled then, so a trigger already fired before the save stays
        // spent.
        bool activeToSet = true;
        if (mCheckPointData.mSaved)
        {
            activeToSet = mCheckPointData.mActive;
        }

        if (activeToSet)
        {
            Reset();
        }
    }

    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mActive = gameObject.GetComponent<Collider>().enabled;
    }
    #endregion
}
