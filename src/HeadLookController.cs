/*
 * Turns chains of bones toward a world-space target after animation has run each frame. Start
 * stores, for each segment, the reference look and up directions in the frame of the first bone's
 * parent, the chain length and the local rotations. LateUpdate measures horizontal and vertical
 * angles to the target, shapes them by threshold, multiplier and clamp, and smooths them over
 * time. It then spreads the resulting turn over the chain. Afterwards each unaffected joint has
 * its pre-bend direction partly restored.
 */
using UnityEngine;

[System.Serializable]
public class BendingSegment
{
	public Transform mFirstTransform;
	public Transform mLastTransform;
	public float mBendingMultiplier = 0.6f;
	public float mMaxAngleDifference = 30f;
	public float maxBendingAngle = 80f;
	public float mThresholdAngleDifference;
	public float mResponsiveness = 5f;
	
	internal float mAngleH, mAngleV;
	internal Vector3 mUpDir;
	internal Vector3 mRefLookDir, mRefUpDir;
	internal int mChainLength;
	internal Quaternion[] mOrigRotations;
}

[System.Serializable]
public class UnaffectedJoints
{
	public Transform mJoint;
	public float mEffect;
}

public class HeadLookController : MonoBehaviour 
{
	public Transform mRootNode = null;
	public BendingSegment[] mSegments;
	public UnaffectedJoints[] mUnaffectedJoints;

	public Vector3 mHeadLookVector = Vector3.forward;
	public Vector3 mHeadUpVector = Vector3.up;
	
	public bool mOverrideAnim = false;
	
	public Vector3 mTarget = Vector3.zero;
	public Vector3 Target
	{ get { return this.mTarget; } set { this.mTarget = value; } }
	public float mEffect = 1f;

	// Use this for initialization
	void Start() 
	{
		if(this.mRootNode == null)
		{
			this.mRootNode = this.transform;
		}
		
		foreach(BendingSegment segment in this.mSegments)
		{
			Quaternion refRot = segment.mFirstTransform.parent.rotation;
			Quaternion invRefRot = Quaternion.Inverse(refRot);
			
			segment.mRefLookDir = invRefRot * this.mRootNode.rotation * this.mHeadLookVector.normalized;
			segment.mRefUpDir = invRefRot * this.mRootNode.rotation * this.mHeadUpVector.normalized;
			
			segment.mAngleH = 0f;
			segment.mAngleV = 0f;
			
			segment.mUpDir = segment.mRefUpDir;
			
			segment.mChainLength = 1;

			Transform curTrans = segment.mLastTransform;
			// Counts from the last bone up to the first, or to the root if the first bone is not
			// an ancestor. With the last bone three levels below the first, mChainLength ends at
			// 4.
			while(curTrans != segment.mFirstTransform && curTrans != curTrans.root)
			{
				segment.mChainLength++;
				curTrans = curTrans.parent;
			}
			
			segment.mOrigRotations = new Quaternion[segment.mChainLength];
			curTrans = segment.mLastTransform;
			// Filled from the end backwards, so index 0 holds the topmost bone of the chain.
			for(int i = segment.mChainLength - 1; i >= 0; i--)
			{
				segment.mOrigRotations[i] = curTrans.localRotation;
				curTrans = curTrans.parent;
			}
		}
	}
	
	void LateUpdate() 
	{
		// A zero target is treated as having no target, and a frame with zero elapsed time skips
		// the whole bend.
		if(Time.deltaTime == 0 || mTarget == Vector3.zero)
		{
			return;
		}


		// Each joint's direction to its first child is captured before any bending so it can be
		// blended back afterwards. Each unaffected joint therefore needs at least one child.
		Vector3[] effectorDirs = new Vector3[mUnaffectedJoints.Length];
		for(int i = 0; i < mUnaffectedJoints.Length; ++i)
		{
			Transform child = mUnaffectedJoints[i].mJoint.GetChild(0);
			effectorDirs[i] = child.position - mUnaffectedJoints[i].mJoint.position;
		}

		for(int i = 0; i < this.mSegments.Length; ++i)
		{
			BendingSegment seg = this.mSegments[i];
			
			Transform segTransform = seg.mLastTransform;
			
			if(this.mOverrideAnim)
			{
				// Resets the chain to the poses saved at Start, so the bend builds on that pose
				// rather than on the animated one.
				for(int j = seg.mChainLength - 1; j >= 0; j--)
				{
					segTransform.localRotation = seg.mOrigRotations[j];
					segTransform = segTransform.parent;
				}
			}
			
			Quaternion refRot = seg.mFirstTransform.parent.rotation;
			Quaternion invRefRot = Quaternion.Inverse(refRot);
			
			Vector3 lookDir = (this.mTarget - seg.mLastTransform.position).normalized;

			Vector3 localLookDir = invRefRot * lookDir;
			float angleH = AngleAroundAxis(seg.mRefLookDir, localLookDir, seg.mRefUpDir);
			Vector3 axis = Vector3.Cross(seg.mRefUpDir, localLookDir);
			Vector3 flattenedDir = localLookDir - Vector3.Project(localLookDir, seg.mRefUpDir);
			float angleV = AngleAroundAxis(flattenedDir, localLookDir, axis);
			float angleHOvershoot = (Mathf.Max(0, Mathf.Abs(angleH) - seg.mThresholdAngleDifference) * Mathf.Sign(angleH));
			float angleVOvershoot = (Mathf.Max(0, Mathf.Abs(angleV) - seg.mThresholdAngleDifference) * Mathf.Sign(angleV));
			
			// Takes the larger of the scaled overshoot and the excess beyond mMaxAngleDifference.
			// With angle 50, threshold 10, multiplier 0.6 and max difference 30: max(24, 20) = 24.
			// The remaining gap is then 26, which stays within 30 before clamping.
			angleH = Mathf.Max(Mathf.Abs(angleHOvershoot) *  Mathf.Abs(seg.mBendingMultiplier), Mathf.Abs(angleH) - seg.mMaxAngleDifference) * Mathf.Sign(angleH) * Mathf.Sign(seg.mBendingMultiplier);
			angleV = Mathf.Max(Mathf.Abs(angleVOvershoot) *  Mathf.Abs(seg.mBendingMultiplier), Mathf.Abs(angleV) - seg.mMaxAngleDifference) * Mathf.Sign(angleV) * Mathf.Sign(seg.mBendingMultiplier);

			angleH = Mathf.Clamp(angleH, -seg.maxBendingAngle, seg.maxBendingAngle);
			angleV = Mathf.Clamp(angleV, -seg.maxBendingAngle, seg.maxBendingAngle);
			
			Vector3 refHorizontal = Vector3.Cross(seg.mRefUpDir, seg.mRefLookDir);
			
			// The factor deltaTime × mResponsiveness smooths toward the new angles; once it
			// reaches 1 the angles snap straight to them.
			seg.mAngleH = Mathf.Lerp(seg.mAngleH, angleH, Time.deltaTime * seg.mResponsiveness);
			seg.mAngleV = Mathf.Lerp(seg.mAngleV, angleV, Time.deltaTime * seg.mResponsiveness);
			
			localLookDir = Quaternion.AngleAxis(seg.mAngleH, seg.mRefUpDir) * Quaternion.AngleAxis(seg.mAngleV, refHorizontal) * seg.mRefLookDir;
			
			Vector3 rotLookDir = localLookDir;
			
			Vector3 rotUpDir  = seg.mRefUpDir;
			
			Vector3.OrthoNormalize(ref rotLookDir, ref rotUpDir);
			
			Vector3 rotLookRight = rotLookDir;
			
			// The up direction follows at a fixed rate of 5, whatever mResponsiveness is set to.
			seg.mUpDir = Vector3.Slerp(seg.mUpDir, rotUpDir, Time.deltaTime * 5f);

			Vector3.OrthoNormalize(ref rotLookRight, ref seg.mUpDir);

			// World rotation that carries the segment's reference pose to the new look pose; both
			// poses are built on refRot.
			Quaternion fromToRot = (refRot * Quaternion.LookRotation(rotLookRight, seg.mUpDir)) * Quaternion.Inverse(refRot * Quaternion.LookRotation(seg.mRefLookDir, seg.mRefUpDir));
			
			// Each bone gets a 1/chainLength share scaled by mEffect. Turning a parent also
			// carries its children, so the last bone builds up all the shares and the bones above
			// it turn progressively less.
			Quaternion q = Quaternion.Slerp(Quaternion.identity, fromToRot, mEffect / seg.mChainLength);
			
			segTransform = seg.mLastTransform;
			for(int t = 0; t < seg.mChainLength; t++)
			{
				segTransform.rotation = q * segTransform.rotation;
				segTransform = segTransform.parent;
			}	
		}
		for(int i = 0; i < mUnaffectedJoints.Length; ++i)
		{
			Vector3 currentDir = Vector3.zero;
			Transform child = mUnaffectedJoints[i].mJoint.GetChild(0);
			{
				currentDir = child.position - mUnaffectedJoints[i].mJoint.position;
			}
			// With mEffect 0 the joint returns fully to its pre-bend direction; with 1 it keeps
			// the bent direction.
			Vector3 blendedDir = Vector3.Slerp(effectorDirs[i], currentDir, mUnaffectedJoints[i].mEffect);
			mUnaffectedJoints[i].mJoint.rotation = Quaternion.FromToRotation(currentDir, blendedDir) * mUnaffectedJoints[i].mJoint.rotation;
		}
	}
	
	/// <summary>
	/// Returns the signed angle in degrees about axis, positive when Cross(A, B) points along the
	/// axis.
	/// </summary>
	public static float AngleAroundAxis (Vector3 dirA, Vector3 dirB, Vector3 axis)
	{
		// Project A and B onto the plane orthogonal target axis
		dirA = dirA - Vector3.Project (dirA, axis);
		dirB = dirB - Vector3.Project (dirB, axis);
		
		// Find (positive) angle between A and B
		float angle = Vector3.Angle (dirA, dirB);
		
		// Return angle multiplied with 1 or -1
		return angle * (Vector3.Dot (axis, Vector3.Cross (dirA, dirB)) < 0 ? -1 : 1);
	}
}
