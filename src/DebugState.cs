/*
 * Writes a console message each time the component is enabled or disabled.
 */
using UnityEngine;

public class DebugState : MonoBehaviour
{	
	
	protected virtual void OnDisable()
	{
		Debug.Log("OnDisable");
	}
	
	protected virtual void OnEnable()
	{
		Debug.Log("OnEnable");
	}
}
