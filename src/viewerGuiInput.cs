/*
 * GUI buttons are identified by object name: holding left or right rotates the entity each frame,
 * and pressing next or previous steps its animation. The fields are static, so one InitGui call
 * serves every button.
 */
using UnityEngine;

public class viewerGuiInput: MonoBehaviour {
	
	private static viewerGuiController mControl;
	private static viewerGuiAnimLabel mAnimLabel;
	private static float mTurnSpeed = 1.0f;

	public static void InitGui(viewerGuiController masterControl) {
		mControl = masterControl;
		mAnimLabel = mControl.GetComponentInChildren<viewerGuiAnimLabel>();
	}
	
	void InputButton() {
		if (guiText.HitTest(Input.mousePosition)) {
			switch(guiText.name) {
				case "gRight":
					// Runs on every held frame, so the rotation is mTurnSpeed degrees per frame,
					// not per second.
					mControl.Entity.transform.Rotate(0, mTurnSpeed, 0); //right
					break;
				case "gLeft":
					mControl.Entity.transform.Rotate(0, -mTurnSpeed, 0); //left
					break;
				default:
					break;
			}
		}
	}
	
	void InputButtonDown() {
		if (guiText.HitTest(Input.mousePosition)) {
			switch(guiText.name) {
				case "gNext":
					mAnimLabel.ChangeAnim(1);
					break;
				case "gPrev":
					mAnimLabel.ChangeAnim(-1);
					break;
				default:
					break;
			}
		}
	}
}
