/*
 * Marks a spot where one enemy group may appear and reports whether the spot can be used right
 * now.
 */
using UnityEngine;

public class enemySpawnPoint : MonoBehaviour
{
    private const float kNotAvailableDuration = 3f;

    public float mRadius = 1f;

    public enemyController.EnemyType mSpawnType;

    private bool mIsAvailable = true;
    private Transform mTransform;
    private int mLayerMask;
    private float mIsNotAvailableStartTime = 0;


    /// <summary>
    /// Before Awake it is always available. After Awake it is available only when more than
    /// kNotAvailableDuration seconds have passed since the stored time and no Enemy or Player
    /// collider lies within twice mRadius. A true result restamps the time, so a point reported
    /// free at t = 10 reads false until after t = 13.
    /// </summary>
    public bool IsAvailable
    {
        get {

            if(mTransform == null)
            {
                return true;
            }

            // Check if we should reset availability
            if (Time.time - mIsNotAvailableStartTime > kNotAvailableDuration && !Physics.CheckSphere(mTransform.position, mRadius*2, mLayerMask))
            {
                mIsAvailable = true;
                mIsNotAvailableStartTime = Time.time;
            }
            else
            {
                mIsAvailable = false;
            }


            return mIsAvailable;
        }
    }


    void Awake()
    {
        mTransform = transform;
        // Adding the two shifted bits builds a mask covering both layers for the overlap check.
        mLayerMask = (1 << LayerMask.NameToLayer("Enemy")) + (1 << LayerMask.NameToLayer("Player"));
    }

    void OnDrawGizmos()
    {
        Gizmos.color = mIsAvailable ? Color.yellow : Color.red;
        Gizmos.DrawWireSphere(transform.position, 1f);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 4);
    }
}
