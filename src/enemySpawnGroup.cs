/*
 * Counts kills reported through memberKilled and, once they reach requiredKills, asks the active
 * chapter's loader to spawn effectPrefab by name, passing Vector3.zero and false. Start must run
 * first to reset the counters and find the loader.
 */
using UnityEngine;

public class enemySpawnGroup : MonoBehaviour
{
    public int requiredKills;
    public GameObject effectPrefab;
    private int memberKills;
    private bool bAlreadyExecuted;

    private chapterBaseLoader chapterLoader;

    // Use this for initialization
    void Start()
    {
        memberKills = 0;
        // Start uses 12 when no positive value is set in the Inspector.
        if (requiredKills <= 0)
            requiredKills = 12;
        bAlreadyExecuted = false;

        GameObject chapterGo = Onslaught.Instance.ActiveChapter.gameObject;
        if (chapterGo != null)
        {
            chapterLoader = chapterGo.GetComponent<chapterBaseLoader>();
        }
    }

    public void memberKilled()
    {
        memberKills++;

        // The flag limits the spawn to one per group: with 12 required, the 12th call spawns and
        // later calls only keep counting.
        if(!bAlreadyExecuted && memberKills >= requiredKills)
        {
            bAlreadyExecuted = true;

            // execute
            if (effectPrefab != null)
            {
                 chapterLoader.SpawnEnemy(effectPrefab.name, Vector3.zero, false);
            }
        }
    }
}
