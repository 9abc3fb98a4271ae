/*
 * Checks the symbol triggers every frame and finishes the puzzle once every trigger's target block
 * reports activated. Finishing activates the key item with no delay, disables all triggers, and
 * plays the completion animations and the gate forward. Checkpoints store whether the puzzle was
 * done, and a restore to an unfinished state resets the triggers and animations.
 */
using UnityEngine;

public class SymbolConsoleController : MonoBehaviour, IMustReset, ICheckPointSupport {

	public AnimatableObject[] onCompletionAOs;
	public AnimatableObject gateObject;
	public SymbolBlockTrigger[] triggers;
	public InventoryObject keyObject;

	private struct CheckpointData
	{
		public bool isPuzzleDone;
		public bool isValid;
		
	};
	
	
	
	CheckpointData checkpointData;

	bool bPuzzleDone;
	
	void Start () {
		bPuzzleDone = false;
	}

	void Update () {
		if( !bPuzzleDone )
		{
			// With an empty triggers array the loop never runs, so the puzzle completes on the
			// first Update.
			bool bPuzzleComplete = true;
			for( int i=0; i<triggers.Length; ++i )
			{
				if( !triggers[i].IsTargetActivated() )
				{
					bPuzzleComplete = false;
					break;
				}	
			}
			
			if(bPuzzleComplete )
				OnCompletion();
		}
	}

	void OnCompletion() {
		bPuzzleDone = true;
		keyObject.Activate(0);

		for( int i=0; i<triggers.Length; ++i )
		{
			triggers[i].DisableTrigger();
		}
		
		for( int i=0; i<onCompletionAOs.Length; ++i )
		{
			onCompletionAOs[i].Play( AnimatableObject.Mode.Forward );			
		}

		gateObject.Play( AnimatableObject.Mode.Forward );
	}

	public void Reset()
	{

	}

	public void OnCheckPointRestore ()
	{
		// isValid stays false until the first save, so a restore before then keeps the current
		// bPuzzleDone.
		if( checkpointData.isValid ) {
			bPuzzleDone = checkpointData.isPuzzleDone;

		}

		if( !bPuzzleDone )
		{
			for( int i=0; i<triggers.Length; ++i )
			{
				triggers[i].Reset();			
			}

			for( int i=0; i<onCompletionAOs.Length; ++i )
			{
				onCompletionAOs[i].Reset();			
			}


		}

	}

	public void OnCheckPointSave ()
	{
		checkpointData.isPuzzleDone = bPuzzleDone;
		checkpointData.isValid = true;
	}
}
