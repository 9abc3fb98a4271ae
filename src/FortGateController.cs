using UnityEngine;

public class FortGateController : MonoBehaviour, ICheckPointSupport
{
    // True iff the fort gate has been activated.
    bool isActivated;

    // Checkpointing
    struct CheckPointData
    {
        public bool mIsActivated;
        public bool mSaved;
    };

    CheckPointData mCheckPointData;

    // Handles all animation
	public AnimatableObject[] affectedObjects;
	public bool promptForKey;
	bool bPromptShown;
	public InventoryManager.Item requiredInventoryItem;

	protected void Start () {
		isActivated = false;
		bPromptShown = false;
	}

	/// <summary>
	/// With no required item everyone passes; with one, the object needs an InventoryManager that
	/// reports it acquired.
	/// </summary>
	public bool isAllowed (GameObject gameObj){
		if (requiredInventoryItem != InventoryManager.Item.kNone) {
			InventoryManager	inventory = gameObj.GetComponent<InventoryManager>();
			if (inventory != null) {
				if (!inventory.IsAcquired(requiredInventoryItem, true)){
					
					// The key prompt shows at most once until Reset clears bPromptShown.
					if (!bPromptShown && promptForKey){
						var myMessage = Onslaught.Instance.Localization.GetLocalizedMessage(Localization.eMessageIds.kC2R3FortGate);
                    	Onslaught.Instance.ActiveChapter.DisplayMessage(myMessage);
                    	bPromptShown = true;
					}
					return false;
				} else {
					return true;
				}
				
			} else {
				return false;
			}
		}
		return true;
	}

    // Called when the trigger is entered. FortGateController does not keep track of who entered it. Trigger it once!
    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !isActivated && isAllowed(other.gameObject))
        {
            isActivated = true;
            // Once activated the gate ignores further entries until Reset.
            this.gameObject.GetComponent<Collider>().enabled = false; // Turn off the collider. Only one enemy should trip it.
			foreach(AnimatableObject obj in affectedObjects){
            	obj.Play(AnimatableObject.Mode.Forward);
			}
        }
    }
    
    // Reset the fortgate
    public void Reset()
    {
		foreach(AnimatableObject obj in affectedObjects){
       		obj.Reset();
		}
        isActivated = false;
        
		Collider collider = gameObject.GetComponent<Collider>();
        if (collider != null)
            collider.enabled = true;
		
		bPromptShown = false;
    }

    // Called when the checkpoint delegate is called to restore the saved data.
    public void OnCheckPointRestore()
    {
        // When nothing has been saved, isActivated keeps its current value and is only reset if
        // still false.
        if (mCheckPointData.mSaved)
        {
            isActivated = mCheckPointData.mIsActivated;
        }

        // An inactive gate is fully reset so its animations and collider return to the closed
        // state; an activated one is left as is.
        if (!isActivated)
        {
            Reset();
        }
    }

    // Called when a checkpoint delegate is called to save the data.
    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved       = true;
        mCheckPointData.mIsActivated = isActivated;
    }

}
