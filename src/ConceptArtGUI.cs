/*
 * Shows concept art images one at a time as the screen background, with previous and next arrows.
 * AddConceptNames collects the numbered resource names at wake-up, and OnEnable resets the view to
 * the first image. Update turns select, back, left and right input into OnControlPressed calls,
 * which move the index and load the matching texture. Back calls mOnEndListener once and disables
 * the component, so the caller must set the listener again before each enable.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Displays the concept art
/// </summary>
public class ConceptArtGUI : OnslaughtBaseGUI {
    /// <summary>
    /// CallBack when back is pressed
    /// </summary>
    public delegate void OnEndCallBack();
    /// <summary>
    /// Required: OnEnable disables the screen when this is null, and pressing back clears it after
    /// calling it.
    /// </summary>
    public OnEndCallBack mOnEndListener = null;

    private GUIStyle mRightArrowStyle = null;
    private GUIStyle mLeftArrowStyle = null;
    private int mCurrentIndex = 0;
    /// <summary>
    /// -1 means nothing is loaded, so the next LoadConceptTexture call is not skipped as a repeat
    /// of the current index.
    /// </summary>
    private int mCurrentLoadedTextureIndex = -1;
    private int mConceptTextureCount = 0;

    private List<string> mConceptNames = new List<string>();

    /// <summary>
    /// Control Ids for buttons
    /// </summary>
    private enum eControlIds {
        kStart = 0, kPrev = 1, kNext = 2, kBack = 3, kEnd,
    };

    /// <summary>
    /// Called on the first active frame of the object.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        mClearBackground = true;
        // Start calls this again. The Count == 0 guard means the second call scans only if the
        // first found nothing.
        AddConceptNames();
        IsConceptArtPage = true;
    }

	/// <summary>
	/// Called on the first active frame of the object.
	/// </summary>
	protected override void Start() {
		base.Start();
        IsConceptArtPage = true;
        mBackgroundMusic = null;
        mRightArrowStyle = mFrontEndSkin.GetStyle("Right Arrow");
        mLeftArrowStyle = mFrontEndSkin.GetStyle("Left Arrow");

        mSelectedControlIndex = (int)eControlIds.kBack;
    
        // Sized by kEnd, with one rect per control id. The arrow rects take their size from the
        // arrow style backgrounds, and kStart gets an empty rect.
        mControlRects = new Rect[(int)eControlIds.kEnd];
        mControlRects[(int)eControlIds.kPrev] = new Rect(195, 313, mLeftArrowStyle.normal.background.width, mLeftArrowStyle.normal.background.height);
        mControlRects[(int)eControlIds.kNext] = new Rect(1087, 313, mRightArrowStyle.normal.background.width, mRightArrowStyle.normal.background.height);
        mControlRects[(int)eControlIds.kStart] = new Rect();
		AddConceptNames();
	}

    /// <summary>
    /// Called when the object becomes enabled and active
    /// </summary>
    protected override void OnEnable() {
        mBackgroundTextureName = null;
        mBackgroundMusicName = null;
        base.OnEnable();
        // Each enable starts over at the first image. Resetting the loaded index forces that image
        // to load again even if it was the last one shown.
        mCurrentIndex = 0;
        mCurrentLoadedTextureIndex = -1;
        if (mConceptNames != null) {
            LoadConceptTexture(mCurrentIndex);
        }

        // With at least one image the selection starts on next; otherwise it starts on back.
        if (mConceptTextureCount > 0) {
            mSelectedControlIndex = (int)eControlIds.kNext;
        } else {
            mSelectedControlIndex = (int)eControlIds.kBack;
        }
        
        if (mOnEndListener == null) {
            Debug.LogError("OnEndListener is required!");
            this.enabled = false;
        }
    }

    /// <summary>
    /// Called every frame for game logic updates.
    /// </summary>
    protected override void Update() {
        base.Update();
        if (IsButtonPressed(eButtons.kSelect)) {
            OnControlPressed(mSelectedControlIndex);
        } else if (IsButtonPressed(eButtons.kBack)) {
            OnControlPressed((int)eControlIds.kBack);
        } else if (IsButtonPressed(eButtons.kLeft)) {
            mSelectedControlIndex = (int)eControlIds.kPrev;
            OnControlPressed((int)eControlIds.kPrev);
        } else if (IsButtonPressed(eButtons.kRight)) {
            mSelectedControlIndex = (int)eControlIds.kNext;
            OnControlPressed((int)eControlIds.kNext);
        }

	}

    /// <summary>
    /// Called when a control is pressed
    /// </summary>
    /// <param name="ctrlId">Control Id</param>
    protected override void OnControlPressed(int ctrlId) {
        switch ((eControlIds)ctrlId) {
            case eControlIds.kPrev: {
                int newIndex = mCurrentIndex;
                // Clamped at 0: on the first image, prev changes nothing and plays no sound.
                mCurrentIndex = (mCurrentIndex - 1 >= 0) ? mCurrentIndex - 1 : mCurrentIndex;
                if (newIndex != mCurrentIndex) {
                    PlaySelectionChangeSound();
                    LoadConceptTexture(mCurrentIndex);
                }
            } break;
            case eControlIds.kNext: {
                int newIndex = mCurrentIndex;
                // Clamped at the last image. With 3 images and index 2, next keeps the index at 2,
                // so newIndex equals mCurrentIndex and nothing plays or loads.
                mCurrentIndex = (mCurrentIndex + 1 < mConceptTextureCount) ? mCurrentIndex + 1 : mCurrentIndex;
                if (newIndex != mCurrentIndex) {
                    PlaySelectionChangeSound();
                    LoadConceptTexture(mCurrentIndex);
                }

            } break;
            case eControlIds.kBack: {
                if (mOnEndListener != null) {
                    mOnEndListener();
                    // Cleared after one call so that a repeated back press cannot end the screen
                    // twice.
                    mOnEndListener = null;
                }
                this.enabled = false;
            } break;
            default: {

            } break;
        }

        // If gamepad is being used - reset selected control...
        if (Onslaught.Instance.Options.UseGamepad == true) {
            mSelectedControlIndex = (int)eControlIds.kBack;
        }
    }


    /// <summary>
    /// Called when a new texture needs to be loaded
    /// </summary>
    /// <param name="index">index texture to load</param>
    private void LoadConceptTexture(int index) {

        // Skips reloading the image already shown, and skips any index past the names that were
        // found.
        if (mCurrentLoadedTextureIndex != index && index < mConceptTextureCount) {
            string textureName = mConceptNames[index];
            // The previous image is unloaded before the next one is fetched, so the old texture is
            // released rather than kept alongside the new one.
            if (mBackgroundTexture) {
                Resources.UnloadAsset(mBackgroundTexture);
            } 

            mBackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(textureName);
            if (mBackgroundTexture == null) {
                mBackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(mConceptNames[index]);
            }

            mCurrentLoadedTextureIndex = index;
        }
    }

    /// <summary>
    /// Finds all the concept files
    /// </summary>
    private void AddConceptNames() {
        if (mConceptNames != null && mConceptNames.Count == 0) {
            // Probes names in order from 1 up to 499 and stops at the first one that does not
            // exist, so a gap in the numbering hides every later image.
            for (int i = 1; i < 500; i++) {
                string textureName = "None";
                // Numbers below 10 get a leading zero: 7 becomes Concepts_07, and 12 becomes
                // Concepts_12.
                if (i < 10) {
                    textureName = "Concepts_0" + i.ToString();
                } else {
					textureName = "Concepts_" + i.ToString();
                }
                if (Onslaught.Instance.ResourceManager.ResourceExists(textureName)) {
                    mConceptNames.Add(textureName);
                    mConceptTextureCount++;
				} else {
					break;
				}
            }
        }
    }

    /// <summary>
    /// Displays Concept Art
    /// </summary>
    protected override void OnGUI() {
        base.OnGUI();

        // An arrow is drawn only when a move in that direction is possible, so with 1 image
        // neither arrow appears.
        if (mCurrentIndex > 0) {
            GUI.SetNextControlName(((int)eControlIds.kPrev).ToString());
            GUI.Button(mControlRects[(int)eControlIds.kPrev], string.Empty, mLeftArrowStyle);
        }

        if (mCurrentIndex < (mConceptTextureCount - 1)) {
            GUI.SetNextControlName(((int)eControlIds.kNext).ToString());
            GUI.Button(mControlRects[(int)eControlIds.kNext], string.Empty, mRightArrowStyle);
        }
    }
}
