using UnityEngine;

/// <summary>
/// Base of the light chain; each link can activate only when the one before it is active and its
/// own IsConnected holds.
/// </summary>
public class LightPuzzleConnector : MonoBehaviour, IMustReset, ICheckPointSupport
{
    public Transform targetPosition;                            // The position we're connected to
    public LightPuzzleConnector previousConnector;              // The actual previous connector
    public bool isActivated;                                    // Whether this connector is activated

    private CheckpointData checkpointData;                      // The check point data 
    
    #region Main Loop Methods
    public virtual void Update()
    {
        // Check if we've just been connected
        if (previousConnector == null || previousConnector.isActivated)
        {
            if (IsConnected())
            {
                // Log this if this is the first time we've activated
                if (!isActivated)
                {
                    OnActivated();
                }
                isActivated = true;
                return;
            }
        }
        
        // Deactivate if not connected
        if (isActivated)
        {
            OnDeactivated();
        }
        isActivated = false;
    }
    #endregion
    public virtual bool IsConnected() { return false; }    
    #region Interface Methods
    public virtual void Reset () { }
    
    public virtual void OnActivated() { }
    
    public virtual void OnDeactivated() { }
    #endregion
    #region ICheckPointSupport Methods
    public virtual void OnCheckPointRestore()
    {
        // Before the first save isValid is false and restore leaves isActivated as it is.
        if (checkpointData.isValid)
        {
            isActivated = checkpointData.isActivated;
        }        
    }
    
    public virtual void OnCheckPointSave()
    {
        checkpointData.isActivated = isActivated;
        checkpointData.isValid = true;
    }
    #endregion
    
    
    #region Private Struct
    private struct CheckpointData
    {
        public bool isValid;
        public bool isActivated;
    }
    #endregion
}
