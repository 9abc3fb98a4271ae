/*
 * Turns the motion of an animated child transform into movement of the object that owns it. Each
 * call compares the child's current local position and rotation with the values kept from the
 * previous call. The position change goes to the IAnimationTransformable, and the rotation change
 * is applied to the object's transform. Passing animation_changed on the first call for a new clip
 * sets that baseline to the current pose, so switching clips produces no jump.
 */
using UnityEngine;

public class AnimationTransformer
{
    private Vector3 m_animation_previous_translation = Vector3.zero;
    private Quaternion m_animation_previous_rotation = Quaternion.identity;

    public void ApplyAnimationTransform(IAnimationTransformable transformable,
                                        Transform game_object_transform, 
                                        Transform animation_transform, 
                                        bool animation_changed)
    {
        if (transformable == null || 
            game_object_transform == null || 
            animation_transform == null)
            return;

        ApplyAnimationTranslation(transformable, 
                                  game_object_transform, 
                                  animation_transform, 
                                  animation_changed);
        ApplyAnimationRotation(game_object_transform, 
                               animation_transform, 
                               animation_changed);
    }

    private void ApplyAnimationTranslation(IAnimationTransformable transformable,
                                           Transform game_object_transform, 
                                           Transform animation_transform, 
                                           bool animation_changed)
    {
         Quaternion orientation = Quaternion.identity;
        
        // The local offset is rotated into the object's facing, so an animation moving along its
        // own forward axis moves the object along its current forward direction.
        orientation = Quaternion.LookRotation(game_object_transform.forward, Vector3.up);

        Vector3 animation_current_translation =
            orientation * animation_transform.localPosition;

        if (animation_changed)
            m_animation_previous_translation = animation_current_translation;

        Vector3 translation =
                            animation_current_translation -
                            m_animation_previous_translation;

        // Filter out minimum movements and maximum movements
        if (translation.magnitude > 0.001f &&
            translation.magnitude < 0.9f)
        {
            transformable.ApplyAnimationTranslation(translation);
            m_animation_previous_translation = animation_current_translation;
        }
        else if (translation.magnitude >= 0.9f)
            m_animation_previous_translation = animation_current_translation;
    }

    private void ApplyAnimationRotation(Transform game_object_transform, 
                                        Transform animation_transform, 
                                        bool animation_changed)
    {
        Quaternion animation_current_rotation =
            animation_transform.localRotation;
        if (animation_changed)
            m_animation_previous_rotation = animation_current_rotation;

        // Only the angle is used, signed by the yaw of the animated turn and turned about the
        // object's up axis.
        float angle = Quaternion.Angle(m_animation_previous_rotation,
                                       animation_current_rotation);
        // DeltaAngle maps the relative yaw into -180 to 180, so a relative yaw of 350 degrees
        // reads as -10 and makes the angle negative.
        if (Mathf.DeltaAngle(0f, (Quaternion.Inverse(m_animation_previous_rotation) *
                                  animation_current_rotation).eulerAngles.y) < 0f)
            angle = -angle;
        Quaternion rotation = Quaternion.AngleAxis(angle, game_object_transform.up);
        Vector3 euler = rotation.eulerAngles;
        
        // Filter out minimum movements
        if (euler.magnitude > 0.001f)
        {
            game_object_transform.Rotate(euler);
            m_animation_previous_rotation = animation_current_rotation;
        }
    }
}
