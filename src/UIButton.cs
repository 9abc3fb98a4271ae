/*
 * Button control that turns keyboard, gamepad-button and touch input into a hold flag and then
 * into press and release callbacks, and draws normal, locked and highlight GUITextures. The input
 * methods only ever set hold to true; ResetHoldState clears it, so a caller must reset before
 * polling each frame for hold to follow the current input. Execute compares hold with the
 * accumulated holdTime to fire pressCallback once when a hold starts and releaseCallback once
 * after it ends.
 */
using System;
using UnityEngine;

public class UIButton : UIControl {
    /// <summary>
    /// holdTime is 0 before a hold's first Execute, so this tiny threshold picks out only that
    /// first frame.
    /// </summary>
    public const float kHoldTimeEpsilon = 0.001f;
	public delegate void callbackFn();
	public callbackFn pressCallback;
	public callbackFn releaseCallback;
	
	public bool hold;
	public float holdTime;
	public string modifier;		// modifier button
	public string modifierButton;
	public string button;		// normal button -- which should be Input.GetButtonXXX()
	public KeyCode keyCode;		// the keyboard key -- which should be Input.GetKeyXXX()

	protected bool isEnabled = true;
	protected GUITexture mLockedGuiTexture = null;
	protected GUITexture mHighlightGuiTexture = null;

	public UIButton(String name, Transform parent) : base(name, parent)
	{
		isVisible = true;
		hold = false;
		holdTime = 0;
		isReady = true;
		modifier = null;
		modifierButton = null;
		button = null;
		this.keyCode = KeyCode.None;
	}

	public bool Enabled {
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	/// <summary>
	/// Reuses a scene object found by the derived name or creates it under the control, and adds
	/// the GUITexture only once per button. Zero scale lets the pixel inset alone set the drawn
	/// size; local z 1 orders it against the normal texture at z 0.
	/// </summary>
	public Texture2D HighlightTexture {
		set {
			String hightlightName = ControlGo.name + "HighlightTexture";
			GameObject hightlightGo = GameObject.Find(hightlightName);
			if(hightlightGo == null) {
				hightlightGo = new GameObject(hightlightName);
				hightlightGo.transform.parent = ControlGo.transform;
				hightlightGo.transform.localPosition = new Vector3(0, 0, 1);
				hightlightGo.transform.localScale = Vector3.zero;
			}	
						
			if(mHighlightGuiTexture == null) {
				mHighlightGuiTexture = hightlightGo.AddComponent(typeof(GUITexture)) as GUITexture;
			}

			mHighlightGuiTexture.texture = value;
		}
	}

	public Texture2D LockedTexture {
		set {
			String lockedName = ControlGo.name + "LockedTexture";
			GameObject lockedGo = GameObject.Find(lockedName);
			if(lockedGo == null) {
				lockedGo = new GameObject(lockedName);
				lockedGo.transform.parent = ControlGo.transform;
				lockedGo.transform.localPosition = new Vector3(0, 0, 1);
				lockedGo.transform.localScale = Vector3.zero;
			}

			if(mLockedGuiTexture == null) {
				mLockedGuiTexture = lockedGo.AddComponent(typeof(GUITexture)) as GUITexture;
			}

			mLockedGuiTexture.texture = value;

		}
	}
	
	public void ResetHoldState() {
		this.hold = false;
	}
	
	public virtual bool ProcessKeys()
	{
		if(isEnabled == false) {
			return false;
		}
		
		// Keyboard and button input count only while visible and ready, so a control in
		// mid-animation ignores them.
		if(this.isVisible && this.isReady) {
			// Modifier mode needs both named buttons held at once.
			if(this.modifier != null && this.modifierButton != null
				&& Input.GetButton(this.modifier) && Input.GetButton(this.modifierButton)) { // modifier mode
				this.hold = true;
			}
			if (Input.GetKey (this.keyCode)) {   // keyboard
				this.hold = true;
			}
			if(button != null && Input.GetButton(this.button)) { // normal button mode
				this.hold = true;
			}
		}
		
		return hold;
	}
	
	public bool ProcessTouch(Vector3 touchPoint) {
		if(isEnabled == false) {
			return false;
		}
		
		// Touch sets hold only inside rect while visible and ready; elsewhere hold keeps its
		// previous value.
		if(isVisible && isReady && rect.Contains(touchPoint)) 
			hold = true;
		
		return hold;
	}

	public void Execute() {
		if(isEnabled == false) {
			return;
		}
		
		// Example: hold on for three frames fires pressCallback on the first only while holdTime
		// sums the frame times; the first frame with hold off fires releaseCallback once and
		// zeroes holdTime, so later frames stay quiet.
		if(this.hold)
		{
			if(pressCallback != null && holdTime < kHoldTimeEpsilon) {
				pressCallback();
			}
			holdTime += Time.deltaTime;
		} else {
			if(releaseCallback != null && holdTime > 0) {
				releaseCallback();
			}
			holdTime = 0;
		}
	}
	
	private Color SetGUIAlpha(float alpha) {
        Color old = GUI.color;
        Color newc = old;
        newc.a = alpha;
        GUI.color = newc;
		
		return old;
	}
	
	protected override void OnShow() {
		if(isEnabled) {
			if(mNormalGuiTexture != null) {
				mNormalGuiTexture.enabled = true;
			}
			if(mLockedGuiTexture != null) {
				mLockedGuiTexture.enabled = false;
			}
		} else {
			if(mLockedGuiTexture != null) {
				mLockedGuiTexture.enabled = true;
			}
			if(mNormalGuiTexture != null) {
				mNormalGuiTexture.enabled = false;
			}			
		}
	}
	
	protected override void OnHide() {
		base.OnHide();
		
		if(mLockedGuiTexture != null) {
			mLockedGuiTexture.enabled = false;
		}
		if(mHighlightGuiTexture != null) {
			mHighlightGuiTexture.enabled = false;
		}
	}
	
	protected override void OnUpdate(Rect drawRect, float drawAlpha) {
		GUITexture guiTexture = null;
		
		if(this.isVisible == false) {
			return;
		}
		
		// A disabled button draws the locked texture instead of the normal one; whichever is
		// chosen must already be set through its texture property.
		if(isEnabled) {
			guiTexture = mNormalGuiTexture;
			if(mLockedGuiTexture != null) {
				mLockedGuiTexture.enabled = false;
			}
		} else {
			guiTexture = mLockedGuiTexture;
		}
		
		guiTexture.pixelInset = drawRect;
		guiTexture.enabled = true;
		
		// The highlight follows hold and shares the draw rectangle.
		if(mHighlightGuiTexture != null)
		{
			if(this.hold) 
			{
				mHighlightGuiTexture.enabled = true;
				mHighlightGuiTexture.pixelInset = drawRect;
			} else {
				mHighlightGuiTexture.enabled = false;
			}
		}
	}

	/// <summary>
	/// Grows drawRect on every side by up to the DPI-scaled pulse size, following a sine mapped to
	/// 0..1, and makes that the highlight's inset. Example: size 5 at scale 1 with value 1 gives
	/// xMin - 5 and width + 10. The same value becomes GUI.color alpha, so a highlight texture must
	/// be set.
	/// </summary>
	protected Rect PulsateRect(Rect drawRect, float pulseSizeInPixels, float pulseSpeed) {
		pulseSizeInPixels *= LayoutManager.ScaleFactorBasedOnDPI.x;
		Vector4 pulseValues = new Vector4(-pulseSizeInPixels, -pulseSizeInPixels, 
		                                  pulseSizeInPixels, pulseSizeInPixels);
		float value = (Mathf.Sin (Time.time * pulseSpeed) + 1)*0.5f;
		pulseValues = pulseValues * value;
		Rect newDrawRect = new Rect(drawRect.xMin + pulseValues.x, drawRect.yMin + pulseValues.y, drawRect.width + (pulseValues.z-pulseValues.x), drawRect.height + (pulseValues.w-pulseValues.y));
		Color col = mHighlightGuiTexture.color;
		col.a = value;
		GUI.color = col;
		mHighlightGuiTexture.pixelInset = newDrawRect;;
		return newDrawRect;
	}

}
