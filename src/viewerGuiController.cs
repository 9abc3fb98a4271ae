/*
 * Initializes the input buttons and the animation label. Then, each frame while an entity is set,
 * it broadcasts press and hold messages to this object and its children.
 */
using UnityEngine;

public class viewerGuiController : MonoBehaviour {
	
	public GameObject Entity;
	private static viewerGuiAnimLabel mAnimLabel;
	
	void Start() {
		viewerGuiInput.InitGui(this);
		mAnimLabel = gameObject.GetComponentInChildren<viewerGuiAnimLabel>();
		mAnimLabel.InitGui(this);
	}
	
	void Update() {
        if (Entity != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                BroadcastMessage("InputButtonDown");
            }
            if (Input.GetMouseButton(0))
            {
                BroadcastMessage("InputButton");
            }
        }
	}
	
}
