/*
 * Internal hooks for saving and restoring state at a checkpoint.
 */
using UnityEngine;

internal interface ICheckPointSupport {

	void OnCheckPointSave();
	void OnCheckPointRestore();
}
