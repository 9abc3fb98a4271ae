/*
 * Base UI element tied to a named GameObject, holding a normal GUITexture, a layout rect and
 * optional show and hide animations. Show and Hide each take an instant path or an animated one;
 * during a show animation isReady stays false until it ends, and during a hide animation the
 * control stays visible until it ends. Update draws through OnUpdate with either the running
 * animation's rect and alpha or the resting rect and alpha.
 */
using System;
using UnityEngine;

public class UIControl {
	protected bool isVisible = true;
	public Rect rect;	// the postion and size of the control
	protected float alpha = 1.0f;
	public bool isReady;
	
	protected GUITexture mNormalGuiTexture = null;
	
	private UIAnimation animation;
	private UIAnimation showAnimation;
	private UIAnimation hideAnimation;
	private GameObject mControlGo;

	public UIControl(String name, Transform parent)
	{
		// An object of the same name anywhere in the scene is reused as it is, keeping its own
		// parent and scale.
		mControlGo = GameObject.Find(name);
		if(mControlGo == null) {
			mControlGo = new GameObject(name);
			mControlGo.transform.parent = parent;
			mControlGo.transform.localScale = Vector3.zero;;
		}
	}

	public Texture2D NormalTexture {
		set {
			String normalName = ControlGo.name + "NormalTexture";
			GameObject normalGo = GameObject.Find(normalName);
			if(normalGo == null) {
				normalGo = new GameObject(normalName);
				normalGo.transform.parent = ControlGo.transform;
				normalGo.transform.localScale = Vector3.zero;
				normalGo.transform.localPosition = Vector3.zero;
			}

			if(mNormalGuiTexture == null) {
				mNormalGuiTexture = normalGo.AddComponent(typeof(GUITexture)) as GUITexture;
			}

			mNormalGuiTexture.texture = value;
		}
	}

	protected GameObject ControlGo {
		get { return mControlGo; }
	}
	
	public void Measure(float xOffset, float yOffset, int align)
	{
		// NormalTexture must be set first; the size comes from that texture's pixel dimensions.
		this.rect = LayoutManager.Measure(mNormalGuiTexture.texture, xOffset, yOffset, align);
		OnMeasure();
	}
	
	/**
	 * show: the animation when the control show
	 * hide: the animation when the control hide
	 */
	public void SetAnimations(UIAnimation show, UIAnimation hide)
	{
		if(show != null)
		{
			showAnimation = show;
			showAnimation.OnAnimationEnd = new UIAnimation.callbackFn(this.OnShowAnimationEnd);
		}
		if(hide != null)
		{
			hideAnimation = hide;
			hideAnimation.OnAnimationEnd = new UIAnimation.callbackFn(this.OnHideAnimationEnd);
		}
	}
	
	public void Hide(bool immediate) {
		// Animates only when visible and a hide animation exists; otherwise hides at once and
		// drops any running animation.
		if(!immediate && isVisible && hideAnimation != null) {
			isReady = false;
			animation = hideAnimation;
			animation.Start(this);
		}
		else {
			animation = null;
			isVisible = false;
			OnHide();
		}
	}
	
	private void OnShowAnimationEnd() {
		this.isReady = true;
	}
	
	private void OnHideAnimationEnd() {
		this.OnHide();
		this.isVisible = false;
	}
	
	public void Show() {
		// Animates only from hidden, so showing a visible control takes the instant path. OnShow
		// runs in both cases, so textures appear when the animation starts.
		if(!isVisible && showAnimation != null) {
			isVisible = true;
			animation = showAnimation;
			animation.Start(this);
			isReady = false;
		}
		else {
			animation = null;
			isVisible = true;
			isReady = true;
		}
		OnShow();
	}
	
	public void HideTextureOnly() {
		mNormalGuiTexture.enabled = false;
	}
	
	public void Update() {
		if(isVisible) {
			// A completed animation falls back to the resting rect and alpha.
			if(animation != null && !animation.isCompleted()) {
				animation.Tick();
				this.OnUpdate(animation.rect, animation.alpha);
			}
			else {
				this.OnUpdate(rect, alpha);
			}
		}
	}
	
	protected virtual void OnShow() {
		if(mNormalGuiTexture != null) {
			mNormalGuiTexture.enabled = true;
		}
	}
	protected virtual void OnHide() {
		if(mNormalGuiTexture != null) {
			mNormalGuiTexture.enabled = false;
		}
	}
	
	protected virtual void OnMeasure() {
		
	}
	
	protected virtual void OnUpdate(Rect drawRect, float drawAlpha) {
	}
}
