/*
 * Runs a one-time treasure chest opening. Start finds the chest, the dummy animation rig, the
 * dragonfly attach point and the inventory item under the parent. The first Player entry plays the
 * open clips, sends the dragonfly to the attach point and schedules the item. Update plays the
 * open sound once the dummy open clip is running, then hides this trigger object. Checkpoint save
 * stores whether the chest was opened, and restore poses the clips back at frame zero and shows
 * the trigger again when it was not.
 */
using UnityEngine;

// How the gameobject structure goes:
//
// ChapterX
//   \--ChestArea
//   |   \-- DummyAnimation_Treasure_Chest
//   |   |   \-- Animation
//   |   |   |   - Contains logic for how the animations should play
//   |   |   \-- Attach_Treasure
//   |   |   |   \-- Inventory object
//   |   |   \-- Attach_Dragonfly
//   |   |   |   - Attach object for dragonfly to aim to when opening chest
//   |   \-- Treasure_Chest
//   |   |   - Contains the visual chest object and separate speicial burst effect object
//   |   |   - Also specifies the time it takes to open the chest
//   |   - Collider to trigger the open chest sequence
//   |   - Checkpointing data

public class TreasureChestController : MonoBehaviour, ICheckPointSupport
{
    private InventoryObject inventoryGo;
    private GameObject treasureChestGo;
    private GameObject dummyAnimGo;
    private GameObject dragonFlyAttachGo;
    private Animation chestAnim;
	private Animation chestOpenAnim;


   // Control script
   private dragonflyController dragonFly;
   private dragonflyController.DFBehavior dragonBhvr;

   /// <summary>
   /// Set by the first Player entry and kept through later entries, so the chest opens only once
   /// unless a checkpoint restore clears it.
   /// </summary>
   private bool mTriggered=false;

	protected AudioManager audio_manager;
	protected static string soundfx = "sfx_opentreasurechest";
	protected bool opensfxplayed = false;

	/// <summary>
	/// Stays 0 when the chest clip is missing; otherwise Start sets it to the length of
	/// TREASURE_CHEST_OPEN, and it is handed to the dragonfly as its track time.
	/// </summary>
	private float treasureChestAnimationTime=0;
	private float pickupInventoryDelay=0;

   //Hiding effect controller component
	private EnemyBuffEffectController interactionShaderController;

   private struct CheckPointData
   {
      public bool mTriggered;
      public bool mSaved;
   };
   private CheckPointData mCheckPointData;

    protected void Start()
    {
		// The item is activated with this 3 second delay when the chest opens.
		pickupInventoryDelay=3.0f;
		dragonFly = Onslaught.Instance.ActiveChapter.DragonFly.GetComponent<dragonflyController>();

		//////////////////////////////////////////////////////////////////////
		// Setup
		//////////////////////////////////////////////////////////////////////
		Transform treasureChest= gameObject.transform.parent.FindChild("Treasure_Chest");
		if(treasureChest!=null){
			treasureChestGo = treasureChest.gameObject;
		}

		if(treasureChestGo!=null) {
			chestOpenAnim = treasureChestGo.GetComponentInChildren<Animation>();
			if( chestOpenAnim != null ) {
				treasureChestAnimationTime = chestOpenAnim.GetClip("TREASURE_CHEST_OPEN").length;
		   }

			audio_manager = treasureChestGo.GetComponentInChildren<AudioManager>();
			interactionShaderController = treasureChestGo.GetComponentInChildren<EnemyBuffEffectController>();
		}

		//////////////////////////////////////////////////////////////////////
		// Setup
		//////////////////////////////////////////////////////////////////////
		Transform dummyAnim= gameObject.transform.parent.FindChild("DummyAnimation_Treasure_Chest");
		if(dummyAnim!=null){
			dummyAnimGo = dummyAnim.gameObject;
		}

      if(dummyAnimGo!=null) {
			// Both paths are resolved below dummyAnim, and the chained gameObject and component
			// calls require those children to exist.
			dragonFlyAttachGo = dummyAnim.transform.FindChild("DummyAnimation_Treasure_Chest/Attach_Dragonfly").gameObject;
			inventoryGo = dummyAnim.transform.FindChild("DummyAnimation_Treasure_Chest/Attach_Treasure").gameObject.GetComponentInChildren<InventoryObject>();
      
         chestAnim = dummyAnimGo.GetComponentInChildren<Animation>();
      }
    }

	// Open chest and pickup treasure	
	protected void OnTriggerEnter(Collider other)
	{
		if( other.CompareTag("Player") && !mTriggered )
		{

			if( chestAnim != null ) {
				chestOpenAnim.Play("TREASURE_CHEST_OPEN");
				chestAnim.Play("DUMMY_TREASURE_CHEST_OPEN");
				// The loop clip is queued so it starts when the dummy open clip ends.
				chestAnim.PlayQueued("DUMMY_TREASURE_CHEST_LOOP");
			}
			else {
				Debug.LogWarning("Animations are missing from Treasure Chest!");
			}

			dragonFly.RequestTrack( dragonFlyAttachGo, dragonflyController.eBehaviorPriority.kHighest, treasureChestAnimationTime, 2 );
         
         if (inventoryGo != null) {
            inventoryGo.Activate(pickupInventoryDelay);
         }
         
			mTriggered=true;
		}
	}
	
	void Update()
	{
		
		if( chestAnim != null ) {
            // opensfxplayed lets this branch run once per opening; Reset clears it so a reopened
            // chest plays the sound again.
            if(!opensfxplayed && chestAnim.IsPlaying("DUMMY_TREASURE_CHEST_OPEN") ){              
                if(audio_manager!=null){
						audio_manager.PlayOneShot(soundfx);
                }
                else{
                   Debug.LogWarning("Found no audio manager in treasure chest!");
                }
					 opensfxplayed = true;
					 // Deactivating this object turns off the trigger collider and stops further
					 // Update calls until Reset shows it again.
					 gameObject.SetActive(false);
					 //Stop particle interaction effect
					 if(interactionShaderController!=null){
							interactionShaderController.StopEffect();
					 }
            }
		}
		else if(!opensfxplayed) {
			Debug.LogWarning("Animations are missing from Treasure Chest!");
			// Set here only so the warning is logged once instead of every frame.
			opensfxplayed = true;
      }
		
	}

	//Reset position and state of the Treasure Chest and related objects
	//because of a checkpoint
	private void Reset()
	{
		
		// Enabling each state at weight 1 and time 0, sampling, then disabling it poses the chest
		// at the first frame of its open clip without leaving the clip playing.
		AnimationState anim = chestOpenAnim["TREASURE_CHEST_OPEN"];
		anim.weight = 1;
		anim.time = 0;
		anim.enabled = true;
		chestOpenAnim.Sample();
		anim.enabled = false;
		
		anim = chestAnim["DUMMY_TREASURE_CHEST_OPEN"];
		anim.weight = 1;
		anim.time = 0;
		anim.enabled = true;
		chestAnim.Sample();
		anim.enabled = false;
		
		if(interactionShaderController!=null){
			interactionShaderController.Reset();
		}
		
		//Show again before animation plays
		gameObject.SetActive(true);
		
		opensfxplayed = false;
	}

	public void OnCheckPointRestore ()
	{
		// mSaved is false until the first save, so a restore before then keeps the current
		// mTriggered; a saved false undoes a later opening and lets the chest open again.
		if(mCheckPointData.mSaved)
		{
			mTriggered = mCheckPointData.mTriggered;
		}

      if(! mTriggered)
		{
		   Reset();
		}
	}

	public void OnCheckPointSave ()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mTriggered = mTriggered;
	}
}
