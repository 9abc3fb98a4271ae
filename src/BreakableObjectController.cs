/*
 * Breaks a prop by swapping its intact child for its broken child on the first damage message,
 * while also placing a pooled impact effect and playing a smash sound. Start takes the effect pool
 * from the active chapter and finds the two children by name, then shows only the intact one.
 */
using System.Linq;
using UnityEngine;

public class BreakableObjectController : MonoBehaviour
{
    public string mEffectName;

    private bool mIsDestroyed;
    private ObjectPool mPool;

    private GameObject mNormalGameObject;
    private GameObject mBrokenGameObject;

    void Start()
    {
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        mPool = poolManager.GetPool(mEffectName);

        // Extra children and children that match neither name only log errors, and setup carries
        // on.
        if (transform.childCount > 2)
        {
            Debug.LogError("Two children expected with postfixes _Normal and _Broken!");
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Lowercasing makes the match case-insensitive, so "Pillar_Normal" matches. A name
            // containing both words counts as normal.
            if (child.name.ToLower().Contains("_normal"))
            {
                mNormalGameObject = child.gameObject;
            }
            else if (child.name.ToLower().Contains("_broken"))
            {
                mBrokenGameObject = child.gameObject;
            }
            else
            {
                Debug.LogError("Child with name: " + child.name + " not allowed! Only children with postfixes '_Normal' and '_Broken' are valid!");
            }
        }

        mNormalGameObject.SetActive(true);
        mBrokenGameObject.SetActive(false);
    }

    void DamageMessage(damageParams damageDesc)
    {

        if (!mIsDestroyed)
        {
            mNormalGameObject.SetActive(false);
            mBrokenGameObject.SetActive(true);

            GameObject impactEffect = mPool.GetPoolItem();
            if (impactEffect != null)
            {
                impactEffect.transform.position = transform.position;
                impactEffect.GetComponent<effectInstanceManager>().Activate();
            }

            // The AudioManager is searched for on this object and its children at break time.
            // Without one, the break makes no sound.
            AudioManager audioManager = gameObject.GetComponentInChildren<AudioManager>();
            if (audioManager != null)
            {
                audioManager.PlayRandomSoundEffect(SoundEffectBags.Smash);
            }

            mIsDestroyed = true;
        }
    }

    static class SoundEffectBags
    {
        public static string[] Smash = new string[] { "sfx_PillarSmash", "sfx_PillarSmash_2" };
    }
}
