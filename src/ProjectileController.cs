/*
 * Moves the object along the direction passed to Activate, facing it that way, at mSpeed units per
 * second until Deactivate.
 */
using UnityEngine;

public class ProjectileController : MonoBehaviour {

    private Transform mTransform;
    private bool mControlled = true;
    private Vector3 mDirection = Vector3.zero;
    private float mTimeLapsed;
    private bool mActivated;

    public float mSpeed = 10.0f;

    // Use this for initialization
    void Start() {
        mTransform = transform;
    }

    // Update is called once per frame
    void Update() {
        if (!mActivated)
            return;

        mTimeLapsed += Time.deltaTime;

        mTransform.forward = mDirection;
        // Direction is not normalised, so its length scales speed: length 1, speed 10, 0.02 s
        // frame moves 0.2 units.
        mTransform.position += mDirection * mSpeed * Time.deltaTime;
    }

    public void Activate(Vector3 direction) {
        mActivated = true;
        mDirection = direction;
    }

    public void Deactivate() {
        mActivated = false;
    }
}
