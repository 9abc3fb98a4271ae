/*
 * Acts as a one-shot switch: the first object with triggerTag that passes the inventory check
 * fires onActivated, and later entries are ignored until Reset clears the latch. Activate and
 * Deactivate only enable or disable the collider and never fire onActivated themselves. If a
 * required inventory item is missing, isAllowed can show a localized prompt once and then refuse.
 * Checkpoint save records whether the collider is enabled and whether the prompt was shown or the
 * switch already fired, and restore feeds both back through Reset.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HammerSwitchTrigger : MonoBehaviour, IActivateable, ICheckPointSupport
{
    public string triggerTag = "Player";
    public InventoryManager.Item requiredInventoryItem;
    public ActivateableGameObjects onActivated;
    public bool   promptForKey = false;       // is it a prompt for key
    public InventoryObject keyObject;
    bool          bPromptShown = false;       // prompt for key has be shown

    /// <summary>
    /// Latch that blocks repeat firing. Only OnTriggerEnter sets it, and Reset changes it.
    /// </summary>
    bool isActivated;

    private CheckPointSupportData cpsd = new CheckPointSupportData();
    private class CheckPointSupportData
    {
        /// <summary>
        /// Stays false until the first save, so restoring before any save does nothing.
        /// </summary>
        public bool bValid = false; //uninitialised
        public bool bState;
        public bool bPromptShown;
    }

    // Use this for initialization
	protected void Start () 
    {
	    isActivated = false;
        bPromptShown = false;
        onActivated.Initialize();
        keyObject.Activate(0.0f);
	}

    
    protected void OnTriggerEnter(Collider other)
    {
        // isAllowed is evaluated last, so the key prompt can appear only for a matching tag while
        // the switch is still unfired.
        if (other.CompareTag(triggerTag) && !isActivated && isAllowed(other.gameObject))
        {
            isActivated = true;
            OnActivate();
        }
    }

    public virtual void OnActivate()
    {
        onActivated.Activate();
    }

    public virtual void OnDeactivate()
    {
        onActivated.Deactivate();
    }

    #region Activable Interface

    public void Activate()
    {
        gameObject.collider.enabled = true;
    }

    public void Deactivate()
    {
        gameObject.collider.enabled = false;
    }

    #endregion

    public bool isAllowed(GameObject gameObj)
    {
        // kNone means no item is required and anything with the tag is allowed.
        if (requiredInventoryItem != InventoryManager.Item.kNone)
        {
            InventoryManager im = gameObj.GetComponent<InventoryManager>();
            // An object without an InventoryManager is refused whenever an item is required.
            if (im != null)
            {
                // player's inventory doesn't contain this
                if (im.IsAcquired(requiredInventoryItem, true) == false)
                {
                    // The prompt appears at most once until Reset or a checkpoint restore clears
                    // bPromptShown.
                    if (bPromptShown == false && promptForKey)
                    {
                      System.Collections.Generic.List<string> strs = Onslaught.Instance.Localization.GetLocalizedMessage(Localization.eMessageIds.kC5R1Hammer);
                      Onslaught.Instance.ActiveChapter.DisplayMessage(strs);
                        bPromptShown = true;
                    }
                    return false;
                }

                return true;
            }
            return false;
        }

        return true;
    }
    #region checkpointsupport
    //--------------------------------------------------------------------------------------------------------------------------
    public void Reset( bool colliderState, bool promptShown = false )
    {
        // An enabled collider means the switch can fire again. A disabled one is treated as
        // already fired, so re-enabling the collider alone would not re-arm it.
        isActivated = !colliderState;
        Collider collider = gameObject.GetComponent<Collider>();
        if( collider != null )
        {
            collider.enabled = colliderState;
        }

        bPromptShown = promptShown;
    }
    //----------------------------------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------------------------------
    public void OnCheckPointRestore()
    {
      if (cpsd.bValid)
      {
        Reset(cpsd.bState, cpsd.bPromptShown);
      }
    }
    //----------------------------------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------------------------------
    public void OnCheckPointSave()
    {
      cpsd.bValid = true;
      cpsd.bState = this.gameObject.collider.enabled;
      // The prompt is saved as shown if the switch has already fired, so a restored switch does
      // not prompt again.
      cpsd.bPromptShown = (bool)(bPromptShown || isActivated);
    }
    #endregion //checkpointsupport
    //----------------------------------------------------------------------------------------------------------------------------
}
