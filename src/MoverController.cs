/*
 * Loads a binary .mover asset into lists of recorded keys, one list per animation, and replays
 * them onto an IAnimationTransformable in step with a Unity AnimationState. Awake caches the
 * transform and calls DeSerialize, which fills a dictionary keyed by animation name. SetAnimation
 * must be called with the state to follow before Apply does anything, because it picks the key
 * list, the seconds per key and the starting slot. Each Apply maps the state's time to a key slot.
 * It then feeds every key between the previous slot and the new one to the target, inverted when
 * playing backwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// MoverController Script 
/// 
/// This script is used to read and play .mover files.
/// You should only edit the variables marked as public. 
/// Any edits outside of these regions may result in errors when parsing the files. 
/// </summary>




public class MoverController : MonoBehaviour
{
    // MARK: Public Variables
	// =============================================================
	
	/// <summary>
	/// This variable is the file ID of the mover format. It must match the identifier in the file.
	/// Remember, this variable is constant. Any file that does not include this ID will not be parsed.
	/// </summary>
	public const string mID = "MOVER"; 
	/// <summary>
	/// Must equal the version integer stored in the file, or DeSerialize logs an error and loads
	/// nothing.
	/// </summary>
	public const int mVersion = 3;
	
	/// <summary>
	/// Source of the binary data. If it is left unassigned, Awake skips loading and every animation
	/// lookup fails.
	/// </summary>
	public TextAsset moverFile;

    // MARK: Private Variables
    // ============================================================= 
    private Transform mTransform;

    /// <summary>
    /// Slot reached by the previous SetAnimation or Apply call. The next Apply starts replaying
    /// from here.
    /// </summary>
    private int mCurrentIndex = 0;

    /// <summary>
    /// Read by MapTimeToSlot in Loop mode and by both Apply helpers, and overwritten by
    /// MapTimeToSlot in PingPong mode.
    /// </summary>
    private bool mPlayingBackwards = false;

    private AnimationData mCurrentAnimationData;

    private AnimationState mCurrentAnimationState;
	
	/// <summary>
	/// Seconds per key, the reciprocal of the animation's frame rate.
	/// </summary>
	private float mSampleRate;

    /// <summary>
    /// Keyed by the name written in the file, which must match AnimationState.name for SetAnimation
    /// to find it.
    /// </summary>
    private Dictionary<string,AnimationData> mDictionary = new Dictionary<string, AnimationData>();

    /// <summary>
    /// Serializable so the nested toggles can be edited per object in the inspector.
    /// </summary>
    [System.Serializable]
    public class DebugOptions
    {
        public bool Translation = false;
        public bool Rotation = false;
        public bool Slots = false;
        public bool AnimationName = false;
    }

    public DebugOptions mDebug = new DebugOptions();
    

    /// <summary>
    /// The transform is cached before loading so ApplyTranslation can read its facing even if
    /// loading fails.
    /// </summary>
    private void Awake()
    {
        mTransform = this.transform;

        if (moverFile == null)
        {
            Debug.LogError("Mover file not found!");
            return;
        }

        DeSerialize();
    }
   
    
    /// <summary>
    /// One recorded sample. Apply uses only position and rotation, while scale is kept as read.
    /// </summary>
    public class AnimationKey
    {
        public Vector3 mLocalPosition = new Vector3();

        public Quaternion mLocalRotation = new Quaternion();

        public Vector3 mLocalScale = new Vector3();
    }

    public class AnimationData
    {
        public float mFrameRate = 0;

        public List<AnimationKey> mKeys = new List<AnimationKey>();
    }

   

    
	// MARK: Public Methods
	// =============================================================

	public void SetAnimation(AnimationState state)
    {
        // An unknown name sets mCurrentAnimationData to null, which turns Apply into a no-op until
        // a known state is set.
        mDictionary.TryGetValue(state.name,out mCurrentAnimationData);
        mCurrentAnimationState = state;


        if (mCurrentAnimationData != null)
        {
            // Worked example: a frame rate of 30 gives about 0.0333 s per key. A frame rate of 0
            // gives an infinite rate, so every finite time maps to slot 0.
            mSampleRate = 1.0f / mCurrentAnimationData.mFrameRate;
            // Set before the slot mapping below, because Loop mode reads this flag.
            mPlayingBackwards = state.speed < 0 ? true : false;
            // Starting from the state's current slot means the first Apply does not replay keys
            // from the start of the clip.
            mCurrentIndex = MapTimeToSlot(state.time, state.length, state.wrapMode);

            if (mDebug.AnimationName == true)
            {
                Debug.Log("Mover playing animation: " + state.name.ToString());
            }
        }

    }


   /// <summary>
   /// Applies the animation to your transformed object
   /// </summary>
    public void Apply(IAnimationTransformable transformable)
	{
        if (transformable == null)
            return;

        if (mCurrentAnimationData != null)
        {
            // This call must come before the branch below, because PingPong mapping can flip
            // mPlayingBackwards for this frame.
            int newIndex = MapTimeToSlot(mCurrentAnimationState.time,mCurrentAnimationState.length, mCurrentAnimationState.wrapMode);


            if (mDebug.Slots == true)
            {
                Debug.Log("Mapped to slot: " + newIndex.ToString());
            }

            if (mPlayingBackwards == false)
            {
                // Every slot crossed since the last call is applied, so no key is skipped at low
                // frame rates. On a loop wrap the end extends past the list. For example, with 60
                // keys, current slot 55 and new slot 3, the end is 63 and k runs over 55 to 59 and
                // then 0 to 2.
                int end = (mCurrentAnimationState.wrapMode == WrapMode.Loop && newIndex < mCurrentIndex) ? newIndex + mCurrentAnimationData.mKeys.Count : newIndex;
                for (int i = mCurrentIndex; i < end; i++)
                {
                    int k = i % mCurrentAnimationData.mKeys.Count;

                    if(mDebug.Slots == true)
                    {
                        Debug.Log("Applying slot:" + k.ToString() + ". Available slots: " + mCurrentAnimationData.mKeys.Count);
                    }

                    if(k >= mCurrentAnimationData.mKeys.Count || k < 0)
                    {
                        Debug.LogError("Slot: " + k + " out of range in animation: " + mCurrentAnimationState.name + ". Check that your animlist doesn't trigger events outside of its animation range to avoid empty keys.");
                    }

                    ApplyRotation(transformable, mCurrentAnimationData.mKeys[k].mLocalRotation);

                    ApplyTranslation(transformable, mCurrentAnimationData.mKeys[k].mLocalPosition);

                }

                // The key at newIndex itself has not been applied yet. It is the first one played
                // on the next call.
                mCurrentIndex = newIndex;
            }
            else
            {
                // Going backwards, the keys from newIndex up to the one before the start index are
                // undone, the same range the forward pass applies.
                int end = (mCurrentAnimationState.wrapMode == WrapMode.Loop && newIndex > mCurrentIndex) ? newIndex - mCurrentAnimationData.mKeys.Count : newIndex;
                for (int i = mCurrentIndex - 1; i >= end; i--)
                {
                    // Adding the count before the modulo keeps negative i in range. For example,
                    // with 60 keys, current 2 and new 58, the end is -2, so k visits 1, 0, 59 and
                    // 58.
                    int k = (i + mCurrentAnimationData.mKeys.Count) % mCurrentAnimationData.mKeys.Count;

                    if(mDebug.Slots == true)
                    {
                        Debug.Log("Mover applying slot[" + k.ToString() + "]");
                    }
                    
                    ApplyRotation(transformable, mCurrentAnimationData.mKeys[k].mLocalRotation);

                    ApplyTranslation(transformable, mCurrentAnimationData.mKeys[k].mLocalPosition);

                }

                mCurrentIndex = newIndex;
            }

        }
    }
	// =============================================================
   
    

    private void ApplyTranslation(IAnimationTransformable transformable,Vector3 translation)
    {
        // Offsets shorter than 0.01 units are ignored, since 0.0001 is the squared length.
        if (translation.sqrMagnitude > 0.0001f)
        {

            Quaternion rotation = Quaternion.identity;

            // Turns the key's offset from the object's facing frame into world space, using the
            // current forward direction with world up.
            rotation = Quaternion.LookRotation(mTransform.forward, Vector3.up);

            translation = rotation * translation;

            // Backwards playback negates the offset so it undoes the forward step.
            translation = mPlayingBackwards == true ? -translation : translation;
            
            transformable.ApplyAnimationTranslation(translation);

            if (mDebug.Translation == true)
            {
                Debug.Log("Mover Applied Translation: " + translation.ToString());
            }
        }
    }

    private void ApplyRotation(IAnimationTransformable transformable,Quaternion rotation)
    {
        // Rotations whose Euler angles are all near zero are skipped. This includes the identity
        // rotation.
        if (rotation.eulerAngles.sqrMagnitude > 0.0001f)
        {
            // The inverse undoes the same key's forward rotation.
            rotation = mPlayingBackwards == true ? Quaternion.Inverse(rotation) : rotation;

            transformable.ApplyAnimationRotation(rotation);

            if (mDebug.Rotation == true)
            {
                Debug.Log("Mover Applied rotation: " + rotation.ToString());
            }
        }
    }

    private int MapTimeToSlot(float time,float duration, WrapMode mode)
    {
        float adjustedTime = 0;

        int newSlot = 0;

        switch (mode)
        {
            case WrapMode.Once:
                adjustedTime = time;
                    
                // For example, time 0.5 at 30 keys per second gives slot 15. Times past the end
                // are capped by the clamp at the bottom.
                newSlot = (int)(adjustedTime / mSampleRate);

                break;

            case WrapMode.Loop:
                // For example, forward with time 2.5 and duration 2 gives 0.5 and slot 15.
                // Backwards it gives 1.5 and slot 45, which is clamped if fewer keys exist.
                adjustedTime = mPlayingBackwards == false ? Mathf.Abs(time) % duration : duration - Mathf.Abs(time) % duration;

                
                newSlot = (int)(adjustedTime / mSampleRate);
                
                // When the loop wraps, Apply plays the keys through the end of the list and then
                // continues from the other end.

                break;

            case WrapMode.ClampForever:

                // Times past the end hold the final time, so the slot stops advancing.
                adjustedTime = (time > duration) ? duration : time;
                
                newSlot = (int)(adjustedTime / mSampleRate);

                break;

            case WrapMode.PingPong:       
                // An even number of whole durations plays forward and an odd number plays
                // backwards. For example, time 3 and duration 2 gives phase 1, so playback runs
                // backwards with adjusted time 1.
                newSlot = (int)(time / duration) % 2;

                mPlayingBackwards = newSlot == 0 ? false : true;

                if (mPlayingBackwards == false)
                {
                    adjustedTime = time % duration;
                }
                else
                {
                    adjustedTime = duration - time % duration;
                }

                newSlot = (int)(adjustedTime / mSampleRate);
                
                break;

            // Any other wrap mode pins playback to the first key.
            default:
                adjustedTime = 0;
                newSlot = 0;
                break;
        }


        // Keeps the slot a valid key index for Apply.
        newSlot = Mathf.Clamp(newSlot, 0, mCurrentAnimationData.mKeys.Count-1);
        return newSlot;
    }

    

    
    void DeSerialize()
    {
        // The layout is: int ID, int version, int animation count, then per animation a
        // length-prefixed name, a float frame rate, an int key count and the keys.
        BinaryReader br = new BinaryReader(new MemoryStream( moverFile.bytes ));

        int ID = br.ReadInt32();

        // The stored ID is compared with the string hash of mID, not with the text itself.
        if (ID != mID.GetHashCode())
        {
            Debug.LogError("File ID does not match with the ID of this class! Make sure the file supplied is a valid mover file");
            return;
        }

        int version = br.ReadInt32();
        
        if(version != mVersion)
        {
            Debug.LogError("Mover file is out of date. File version: " + version.ToString() + " . Current version: " + mVersion.ToString() + ". Re-export mover file and try again for game object: " + this.name);
            return;
        }

        int numBindings = br.ReadInt32();

        for (int j = 0; j < numBindings; ++j)
        {
            AnimationData animationData = new AnimationData();

            string name = br.ReadString();

            animationData.mFrameRate = br.ReadSingle();

            int numKeys = br.ReadInt32();

            for (int k = 0; k < numKeys; ++k)
            {
                AnimationKey key = new AnimationKey();

                // Each key is ten floats: position xyz, rotation xyzw, then scale xyz.
                key.mLocalPosition.x = br.ReadSingle();
                key.mLocalPosition.y = br.ReadSingle();
                key.mLocalPosition.z = br.ReadSingle();

                key.mLocalRotation.x = br.ReadSingle();
                key.mLocalRotation.y = br.ReadSingle();
                key.mLocalRotation.z = br.ReadSingle();
                key.mLocalRotation.w = br.ReadSingle();

                // Scale must be read even though playback ignores it, to keep the stream aligned
                // with the next key.
                key.mLocalScale.x = br.ReadSingle();
                key.mLocalScale.y = br.ReadSingle();
                key.mLocalScale.z = br.ReadSingle();

                animationData.mKeys.Add(key);
            }
           
            // Dictionary.Add throws if two animations in the file share a name.
            mDictionary.Add(name, animationData);
        }

        br.Close();

    }
	
}
