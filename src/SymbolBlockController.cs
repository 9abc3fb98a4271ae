/*
 * Rotating stone switch block that turns about its vertical axis between its starting yaw and the
 * opposite yaw. Activate turns it forward until it is within 5 degrees of the opposite yaw, then
 * lights the glow and counts as activated. Deactivate turns it back, after waitTime seconds if it
 * was activated. The pending turn-back runs as a named coroutine so Activate, Reset and Turn can
 * cancel it by name. Start must run first, since it finds the Glow, Grind and Trigger children
 * under effectsGroup and records both angles.
 */
using UnityEngine;
using System.Collections;

public class SymbolBlockController : MonoBehaviour, IMustReset {

	public enum BlockTarget {
		kForward,
		kBackward
	}
	
	/// <summary>
	/// Turning rate in degrees per second, so a half turn takes 1.8 seconds.
	/// </summary>
	private float speed = 100;
	public float waitTime = 2;
	
	private ParticleSystem consoleGlow;
	private ParticleSystem grindPS;

	private BlockTarget currentTarget = BlockTarget.kBackward;
	private bool bRotate = false;
	
	private int direction = 1;
	
	private float startingAngle; // this is forward
	private float zeroAngle; // this is backward
	
	private bool isActivated = false;
	
	public GameObject effectsGroup;
	private SymbolBlockTrigger trigger;
	private AudioManager mAudioManager;
	
	// Use this for initialization
	void Start () {
		consoleGlow = effectsGroup.transform.FindChild("Glow").gameObject.GetComponent<ParticleSystem>();
		grindPS = effectsGroup.transform.FindChild("Grind").gameObject.GetComponent<ParticleSystem>();
		trigger = effectsGroup.transform.FindChild("Trigger").gameObject.GetComponent<SymbolBlockTrigger>();
		trigger.SetTargetObject(this);
		
		startingAngle = transform.localEulerAngles.y;
		// The opposite yaw: a start of 270 gives 90, and 30 gives 210.
		zeroAngle = (startingAngle + 180) % 360;
		
		mAudioManager = gameObject.GetComponent<AudioManager>();
		
		// Reset runs after the glow is cached, because OnDeactivated uses it.
		Reset();
	}
	
	public bool IsActivated() {
		return isActivated;
	}

	public void Reset() {
		StopCoroutine("TurnBackWithDelay");
		bRotate = false;
		direction = 1;
		OnDeactivated();
		
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, startingAngle, transform.localEulerAngles.z);
	}
	
	// Update is called once per frame
	void Update () {
		if (bRotate) {
			transform.Rotate(Vector3.up, direction*speed*Time.deltaTime);
			if (currentTarget == BlockTarget.kForward) {
				// Forward turning stops within 5 degrees of the opposite yaw and activates the
				// block; backward turning only stops near the start yaw.
				if (Mathf.Abs(transform.localEulerAngles.y - zeroAngle) % 360 < 5) {
					StopTurning();
					OnActivated();
				}
			}
			else if (currentTarget == BlockTarget.kBackward) {
				if (Mathf.Abs(transform.localEulerAngles.y - startingAngle) % 360 < 5) {
					StopTurning();
				}
			}
		}
	}
	
	public void Deactivate() {
		if (IsActivated()) {
			// An activated block waits waitTime seconds before turning back; otherwise it reverses
			// straight away, even mid-turn.
			StartCoroutine("TurnBackWithDelay", waitTime);
		}
		else {
			Turn(BlockTarget.kBackward);
		}
	}
	
	private void OnDeactivated() {
		isActivated = false;
		
		consoleGlow.Clear();
		consoleGlow.enableEmission = false;
		consoleGlow.Stop();
	}

	public void Activate() {
		StopCoroutine("TurnBackWithDelay");
		// Cancelling first keeps a pending turn-back from undoing a re-activation.
		if (!IsActivated()) {
			Turn(BlockTarget.kForward);
		}
	}
	
	private void OnActivated() {
		isActivated = true;
		
		consoleGlow.enableEmission = true;
		consoleGlow.Play();
	}
	
	/// <summary>
	/// The glow goes off as the return turn begins, not when it ends.
	/// </summary>
	IEnumerator TurnBackWithDelay(float time) {
		yield return new WaitForSeconds(time);
		Turn(BlockTarget.kBackward);
		OnDeactivated();
	}
	
	private void Turn(BlockTarget target) {
		StopCoroutine("TurnBackWithDelay");
		
		currentTarget = target;
		if (currentTarget == BlockTarget.kBackward) {
			direction = -1;
		}
		else {
			direction = 1;
		}
		bRotate = true;
		
		if (grindPS != null) {
			grindPS.enableEmission = true;
			grindPS.Play();
		}
		
		if (mAudioManager) {
			mAudioManager.PlayOneShot("sfx_StoneSwitchTurning");
		}
	}

	public void StopTurning() {
		bRotate = false;
		currentTarget = BlockTarget.kBackward;
		
		if (grindPS != null) {
			grindPS.Stop();
			grindPS.enableEmission = false;
		}
	}
	
	/// <summary>
	/// Cancels a pending turn-back and halts rotation, leaving the grind particles and target as
	/// they are.
	/// </summary>
	public void StopDeactivate() {
		StopCoroutine("TurnBackWithDelay");
		bRotate = false;
	}
}
