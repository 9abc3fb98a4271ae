/*
 * Hidden, not-ready button that pulses its highlight once FillLAmount reaches 1.
 */
using System;
using UnityEngine;

public class SpecialButton : UIButton {

	public delegate void ActivateFn();

    public float FillLAmount { get; set; }

	public ActivateFn mActivateCallback;

	public SpecialButton(String name, Transform parent) : base(name, parent)
	{
		isVisible = false;
		isReady = false;
		
		FillLAmount = 0.0f;
	}
	
	public override bool ProcessKeys()
	{
		return base.ProcessKeys();
	}
	
	protected override void OnUpdate(Rect drawRect, float drawAlpha) {
		if(isVisible == false) {
			return;
		}
		
		base.OnUpdate(drawRect, drawAlpha);
		
		// Runs after base.OnUpdate so it overrides the hold-based highlight state; PulsateRect
		// then replaces the highlight's pixel inset.
		if(isEnabled && mHighlightGuiTexture != null)
		{
			if (FillLAmount >= 1.0) {
				mHighlightGuiTexture.enabled = true;
				PulsateRect(drawRect, 5.0f, 5.0f);
			} else {
				mHighlightGuiTexture.enabled = false;
			}
		}
	}

}
