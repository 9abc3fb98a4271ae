/*
 * Lists the animation clips of the controller's entity, shows the current clip name in this label
 * and steps through the clips with wraparound. All state is static, so every instance shares the
 * clip list and index.
 */
using UnityEngine;
using System.Collections.Generic;

public class viewerGuiAnimLabel: MonoBehaviour {

	private static viewerGuiController mControl;
	private static List<string> mAnimClips = new List<string>();
	private static Animation mAnimationComp;
	private static int mAnimIndex;
	
	public void InitGui(viewerGuiController masterControl) {
		mControl = masterControl;
		mAnimationComp = mControl.Entity.GetComponentInChildren<Animation>();
        foreach (AnimationState anim in mAnimationComp)
        {
            mAnimClips.Add(anim.name);
            anim.wrapMode = WrapMode.Loop;
        }
        // Keeps the entity's default clip selected if it has one; otherwise it starts the first
        // clip.
        if (mAnimationComp.clip != null)
        {
            mAnimIndex = mAnimClips.IndexOf(mAnimationComp.clip.name);
        }
        else
        {
            mAnimIndex = 0;
            mAnimationComp.Play(mAnimClips[mAnimIndex]);
        }
		SetOutput(mAnimClips[mAnimIndex]);
	}
	
	public void SetOutput(string output) {
		guiText.text = output;
	}
	
	public void ChangeAnim(int direction) {
		mAnimIndex += direction;
		// Wraps one step past either end: with three clips, 2 + 1 becomes 0 and 0 - 1 becomes 2.
		if (mAnimIndex < 0) {
			mAnimIndex = mAnimClips.Count - 1;
		} else if (mAnimIndex >= mAnimClips.Count) {
			mAnimIndex = 0;
		}
		SetOutput(mAnimClips[mAnimIndex]);
		mAnimationComp.CrossFade(mAnimClips[mAnimIndex]);
	}

}
