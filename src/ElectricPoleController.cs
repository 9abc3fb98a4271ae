/*
 * Turns the pole toward a fixed yaw once activated and fires onConnected when it arrives. Start
 * records the starting rotation, builds the target and disables the component, so Update runs only
 * between Activate and connection. A checkpoint save keeps the connected flag, and restoring an
 * unconnected pole puts it back at its start rotation.
 */
using UnityEngine;

public class ElectricPoleController : MonoBehaviour, IActivateable, ICheckPointSupport
{
	public float targetAngle;
	public ActivateableGameObjects onConnected;
	public float speed = 1.0f;
	private Quaternion targetRotation = Quaternion.identity;
	private Quaternion startRotation = Quaternion.identity;
	private bool bConnected = false;
	private InteractiveEffectController interactiveEffect;
	
	private class CheckPointSupportData
    {
        public bool bValid;
        public bool bConnected;
    }
	
	private CheckPointSupportData cpsd = new CheckPointSupportData();

	public void Start()
	{
		onConnected.Initialize();
		interactiveEffect = GetComponent<InteractiveEffectController>();
		startRotation = transform.localRotation;
		// Only yaw changes: pitch and roll stay as they were at Start, and Y becomes targetAngle.
		targetRotation = Quaternion.Euler(new Vector3(transform.localRotation.eulerAngles.x, targetAngle, transform.localRotation.eulerAngles.z));
		enabled = false;
	}
	
	public void Reset()
	{
		transform.localRotation = startRotation;
		enabled = false;
		bConnected = false;
	}

	public void Update()
	{	
		// Moving a fraction speed*deltaTime of the remaining angle each frame slows the turn near
		// the target, so the one-degree snap below is what ends it.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, speed * Time.deltaTime);

		if (Mathf.Abs(Quaternion.Angle(transform.localRotation, targetRotation)) <= 1.0f)
		{
			transform.localRotation = targetRotation;
			OnConnected();
		}
	}
	
	public void Activate()
	{
		enabled = true;
		
		if (interactiveEffect != null)
			interactiveEffect.StartEffect();
	}
	
	public void Deactivate()
	{
		enabled = false;
		
		if (interactiveEffect != null)
			interactiveEffect.StopEffect();
	}
	

	public virtual void OnConnected()
	{
		enabled = false;
		bConnected = true;
		onConnected.Activate();
	}

    public void OnCheckPointRestore()
    {
        // Before any save has happened, the current bConnected is kept.
        if (cpsd.bValid)
        {
            bConnected = cpsd.bConnected;
        }

        if (!bConnected)
        {
            // Pole not yet connected, reset.
            Reset();
        }
    }

    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        cpsd.bConnected = bConnected;
    }
}
