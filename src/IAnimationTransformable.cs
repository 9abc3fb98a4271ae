/*
 * Lets animation apply a translation and a rotation to an object.
 */
using UnityEngine;

public interface IAnimationTransformable {
	void ApplyAnimationTranslation(Vector3 translation);
	void ApplyAnimationRotation(Quaternion rotation);
}
