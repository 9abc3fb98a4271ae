/*
 * Destroys its own game object whenever Reset is called on it.
 */
using UnityEngine;

public class ResetController : MonoBehaviour {
	void Reset ()
	{
		DestroyObject (gameObject);		
	}
}
