/*
 * When started, finds the object tagged "Chapter" and activates its chapterBase Boss, logging an
 * error if no Boss is set.
 */
using UnityEngine;

public class ActivateBoss : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GameObject chapter = GameObject.FindWithTag("Chapter");
		// A missing chapter object or script is skipped without any log.
		if(chapter != null){
			chapterBase chapterScript = chapter.GetComponent<chapterBase>();
			if(chapterScript!= null){
				if(chapterScript.Boss != null){
					chapterScript.Boss.active = true;
				}
				else{
					Debug.LogError("Boss doesn't exist yet in 'ActivateBoss'");
				}
			}
		}
	}
}
