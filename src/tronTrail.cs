using UnityEngine;

/// <summary>
/// A light trail under an enemy's rig, shown while an attack swings. The enemies' event handlers
/// switch it on and off from their animation events.
/// </summary>
public class tronTrail : MonoBehaviour
{
	void Start()
	{
		OnDeactivate();
	}

	public void OnActivate()
	{
		SetTrailsEnabled(true);
	}

	public void OnDeactivate()
	{
		SetTrailsEnabled(false);
	}

	private void SetTrailsEnabled(bool on)
	{
		foreach (Renderer trail in GetComponentsInChildren<Renderer>(true))
		{
			trail.enabled = on;
		}
	}
}
