/*
 * When a Player-tagged collider enters this trigger, the next Update clears the flag and starts
 * the active chapter's next-region load coroutine, once per entry.
 */
using UnityEngine;

public class loadRegionBarrier : MonoBehaviour
{
    private bool mActivated = false;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (mActivated)
        {
            mActivated = false; 

			chapterBaseLoader loader = Onslaught.Instance.ActiveChapter.gameObject.GetComponent<chapterBaseLoader>();
			StartCoroutine(loader.LoadNextRegion());
        }
	}
    
    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            mActivated = true;
        }
    }
}
