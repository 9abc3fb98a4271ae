/*
 * Shows the game-over screen through the Onslaught singleton when an object tagged Player enters
 * this object's trigger collider.
 */
using UnityEngine;


[RequireComponent(typeof(Collider))]
public class endGameTrigger : MonoBehaviour 
{

    void Start()
    {

    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            Onslaught.Instance.ActivateGameOverGUI();
        }
    }
}
