/*
 * Shows a yes/no prompt whose artwork depends on Type, and reports the choice through
 * mOnConfirmationListener. OnEnable loads the textures for the current Type and turns the
 * component off if no listener is set. Start builds the Yes/No rectangles from the skin styles,
 * Update turns left, right, select and back input into selection steps or presses, and OnGUI draws
 * the prompt. Type and the listener must be set before each enable, because a press notifies once
 * and disables the component, and OnDisable then unloads the textures.
 */
using System;
using UnityEngine;

public class ConfirmationGUI : OnslaughtBaseGUI
{
	public enum eType
	{
		kLoseProgress = 0,
		kExit,
		kDeleteGame
	}
	
	#region Members
	/// <summary>
	/// Called with true for Yes and false for No or Back; OnEnable disables the component while
	/// this is null.
	/// </summary>
	public ConfirmationGUI.OnConfirmationCallBack mOnConfirmationListener = null;
	
	private Texture BackgroundPlateTexture;
	
	private Texture2D mConfirmTexture = null;
	private GUIStyle mYesStyle = null;
	private GUIStyle mNoStyle = null;
	private eType mType = eType.kLoseProgress;
	
	// positions
	private float mBackgroundX = 350.0f;
	private float mBackgroundY = 200.0f;
	/// <summary>
	/// Fixed screen-pixel positions; button sizes come from the style backgrounds in Start and the
	/// prompt size from its texture in OnEnable.
	/// </summary>
	private Vector2 mAreYouSurePosition = new Vector2(408, 238);
	private Vector2 mYesPosition = new Vector2(484, 371);
	private Vector2 mNoPosition = new Vector2(759, 371);
	
	private Rect mBackButtonRect;
	private Rect mConfirmRect;
	private Rect mExitRect;
	
	/// <summary>
	/// kStart and kBack bound the selectable range so StepGUISelection can wrap between kYes and
	/// kNo; kEnd is the count that sizes mControlRects.
	/// </summary>
	private enum eControlIds
	{
		kStart = 0,
		kYes,
		kNo,
		kBack,
		kEnd,
	};
	#endregion
	
	#region Delegates

	public delegate void OnConfirmationCallBack (bool result);
	#endregion
	#region Properties
	public ConfirmationGUI.eType Type
	{
		get { return mType; }
		set { mType = value; }
	}
	#endregion
	
	#region Unity Methods

	protected override void Awake()
	{
		base.Awake();
		mBackgroundTextureName = "MainScreen_02";
		mClearBackground = true;
	}
	
	private string GetTextureNameForType(eType type)
	{
		string strName = "m_game_areyousure";
		switch (mType)
		{
		case eType.kLoseProgress:
			strName = "m_game_areyousure";
			break;
		case eType.kExit:
			strName = "m_game_quit_confirm";
			break;
		case eType.kDeleteGame:
			strName = "m_game_delete_conf";
			break;
		}	
		
		return strName;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		BackgroundPlateTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_backplate");
		
		mBackgroundMusic = null;
		// Selection starts on No each time the prompt opens, so an immediate select press
		// declines.
		mSelectedControlIndex = (int)eControlIds.kNo;
		mShowBackButton = false;
		mConfirmTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( GetTextureNameForType(Type));
		
		
		mConfirmRect = new Rect(mAreYouSurePosition.x, mAreYouSurePosition.y, mConfirmTexture.width, mConfirmTexture.height);
		
		if (mOnConfirmationListener == null)
		{
			Debug.LogError("OnConfirmationListerner is required!");
			this.enabled = false;
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		// Both textures are unloaded here and loaded again in OnEnable, so they are held only
		// while the prompt is enabled.
		Resources.UnloadAsset(BackgroundPlateTexture);
		BackgroundPlateTexture = null;
		
		Resources.UnloadAsset(mConfirmTexture);
		mConfirmTexture = null;
	}

	protected override void Start()
	{
		base.Start();
		
		mSelectedControlIndex = (int)eControlIds.kNo;
		mBackgroundMusic = null;
		mYesStyle = mFrontEndSkin.GetStyle("Yes");
		mNoStyle = mFrontEndSkin.GetStyle("No");
		
		// The array length is kEnd (4); the kStart slot is an empty rectangle, the kBack slot
		// keeps its default value, and only kYes and kNo get real bounds.
		mControlRects = new Rect[ (int)eControlIds.kEnd ];
		
		mControlRects[(int)eControlIds.kStart] = new Rect();
		mControlRects[(int)eControlIds.kYes] = new Rect(mYesPosition.x, mYesPosition.y, mYesStyle.normal.background.width, mYesStyle.normal.background.height);
		mControlRects[(int)eControlIds.kNo] = new Rect(mNoPosition.x, mNoPosition.y, mNoStyle.normal.background.width, mNoStyle.normal.background.height);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// The else-if chain handles at most one button per frame, checking right, then left,
		// select and back.
		if (IsButtonPressed(eButtons.kRight))
		{
			StepGUISelection(1);
		}
		else if (IsButtonPressed(eButtons.kLeft))
		{
			StepGUISelection(-1);
		}
		else if(IsButtonPressed(eButtons.kSelect))
		{
			OnControlPressed(mSelectedControlIndex);
		}
		else if(IsButtonPressed(eButtons.kBack))
		{
			OnControlPressed((int)eControlIds.kBack);
		}
	}

	protected override void StepGUISelection(int offset)
	{
		base.StepGUISelection(offset);
		
		// After the base step, an index at or below kStart wraps to kNo and one at or above kBack
		// wraps to kYes, so only the two buttons can be selected; for example an index of 3
		// becomes kYes (1).
		if(mSelectedControlIndex <= (int)eControlIds.kStart)
		{
			mSelectedControlIndex = (int)eControlIds.kNo;

		}
		else if(mSelectedControlIndex >= (int)eControlIds.kBack)
		{
			mSelectedControlIndex = (int)eControlIds.kYes;

		}
	}
	
	protected override void OnControlPressed(int ctrlId)
	{
		PlayPickedSound();
		
		int currentSlot = em.Options.SaveSlot;
		switch((eControlIds)ctrlId)
		{
		// Each handled id notifies the listener once and then disables this component, which runs
		// OnDisable.
		case eControlIds.kYes:
			if (mOnConfirmationListener != null)
				mOnConfirmationListener(true);
			
			this.enabled = false;
			break;
		case eControlIds.kNo:
		case eControlIds.kBack:
			if (mOnConfirmationListener != null)
				mOnConfirmationListener(false);
			
			this.enabled = false;
			break;
		}
	}
	
	protected override void OnGUI()
	{
		base.OnGUI();
		
		// Only the lose-progress prompt sits on the backplate; the other types draw their
		// confirmation texture alone.
		if ( mType == eType.kLoseProgress )
		{
			GUI.DrawTexture( new Rect( mBackgroundX, mBackgroundY, BackgroundPlateTexture.width, BackgroundPlateTexture.height), BackgroundPlateTexture );
		}
		
		GUI.DrawTexture(mConfirmRect, mConfirmTexture );
		GUI.SetNextControlName( ((int)eControlIds.kNo).ToString() );
		GUI.Button(mControlRects[ (int)eControlIds.kNo ], string.Empty, mNoStyle);
		GUI.SetNextControlName( ((int)eControlIds.kYes).ToString() );
		GUI.Button(mControlRects[ (int)eControlIds.kYes ], string.Empty, mYesStyle);
	}
	#endregion
}
