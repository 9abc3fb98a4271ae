/*
 * Ambient lightning. Start finds the main camera's PostEffectsManager and starts an endless
 * coroutine. Each cycle the coroutine waits 10 seconds plus a random amount, then flashes the
 * screen and plays thunder A. The frequency setting is read at the start of every cycle, so a
 * change applies to the next wait.
 */
using UnityEngine;
using System.Collections;

public class LightningController : MonoBehaviour
{	
	public enum ThunderFrequency
	{
		kThunderFrequencyNormal = 0,
		kThunderFrequencyHigh,
	}
	
	public enum ThunderType
	{
		kThunderA = 0,
		kThunderB,
	}
	
    private PostEffectsManager postEffectsManager;
    
    public ThunderFrequency mThunderFrequency = ThunderFrequency.kThunderFrequencyNormal;
    #region Public Methods
    /// <summary>
    /// Defaults to thunder A. If the main camera has no PostEffectsManager, the flash is skipped
    /// but the sound still plays.
    /// </summary>
    public void TriggerLightning(ThunderType type = ThunderType.kThunderA)
    {   
        if (postEffectsManager != null)
        {
            postEffectsManager.TriggerLightning ();
        }

        if (type == ThunderType.kThunderA)
        {
            Onslaught.Instance.EffectsAudio.PlayOneShot ("sfx_ThunderCrack");
        }
        else if (type == ThunderType.kThunderB)
        {
            Onslaught.Instance.EffectsAudio.PlayOneShot ("sfx_ThunderB");
        }
    }
    #endregion
    #region Main Loop Methods
    private void Start()
    {
        postEffectsManager = Camera.main.GetComponent<PostEffectsManager>();
        StartCoroutine("TriggerLoop");
    }

    private IEnumerator TriggerLoop()
    {
        while (true)
        {
            int waitTime = 10;
            
            if(mThunderFrequency == ThunderFrequency.kThunderFrequencyHigh)
            {
	            // The integer Random.Range excludes its upper bound, so a high frequency waits 15
	            // to 24 seconds and a normal one waits 20 to 29 seconds.
	            waitTime += Random.Range(5, 20);
            }
            else
            {
	            waitTime += Random.Range(10, 20);
            }
            
            yield return new WaitForSeconds(waitTime);
            
            TriggerLightning();
        }
    }
    #endregion
}
