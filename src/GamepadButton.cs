/*
 * Hidden button whose ProcessKeys latches hold while the YKey input is down, ignoring visibility
 * and readiness, and whose OnUpdate draws nothing.
 */
using System;
using UnityEngine;

public class GamepadButton : UIButton {
	public GamepadButton(String name, Transform parent) : base(name, parent) {
		isVisible = false;
		isReady = false;
	}
	
	public override bool ProcessKeys()
	{
		if(isEnabled == false) {
			return false;
		}
		
		if(button != null && Input.GetButton("YKey")) { // normal button mode
			hold = true;
		}
		
		return hold;
	}
	
	protected override void OnUpdate(Rect drawRect, float drawAlpha) {

	}
}
