/*
 * Fires a set of activatables when a collider tagged triggerTag enters. The trigger's own collider
 * enabled flag serves as its armed state. Once-type triggers disarm themselves after firing,
 * Activate and Deactivate set the flag, and checkpoint save and restore record and reapply it.
 */
using UnityEngine;


[RequireComponent(typeof (Collider))]
public class SimpleTrigger : MonoBehaviour, IActivateable, ICheckPointSupport
{
    public enum eTriggerType
    {
        kOnce = 0,
        kAlways
    }

    /// <summary>
    /// bValid keeps a restore from changing anything until at least one save has happened.
    /// </summary>
    class CheckPointSupportData
    {
        public bool bValid = false;
        public bool bState = false;
    }

    public eTriggerType mType;
    public ActivateableGameObjects onTriggered;
    public string triggerTag = "Player";

    CheckPointSupportData cpsd = new CheckPointSupportData();

    void Start()
    {
        onTriggered.Initialize();       
    }

    public void OnTriggerEnter(Collider other)
    {
        // CharacterController colliders are ignored even with a matching tag, and nothing fires
        // while this trigger's collider is disabled.
        if (other.CompareTag(triggerTag) && !(other is CharacterController) && collider.enabled)
        {
            onTriggered.Activate();

            if (this.mType == eTriggerType.kOnce)
            {
                Deactivate();
            }
        }
    }

    public void Activate()
    {
        this.collider.enabled = true;
    }

    public void Deactivate()
    {
        this.collider.enabled = false;
    }

    public void OnCheckPointRestore()
    {
        if (cpsd.bValid)
        {
            this.collider.enabled = cpsd.bState;
        }
    }

    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        cpsd.bState = this.collider.enabled;
    }
}
