/*
 * Sets up a standalone viewing chapter. Awake applies this chapter's fog colour and skybox. Start
 * aims the chapter's own child camera at the player, turns the main camera off and collects the
 * spawn points. From then on an on-screen Spawn button places one weak enemy per click at the next
 * unused spawn point, and a label shows how many have been placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class chapterAmiraView : chapterBase
{
    public Material mSkyBox;

    public Color mFogColor;

    private List<Transform> mSpawnPoints = new List<Transform>();

    private int mNumEnemiesSpawned = 0;

    protected override void Awake()
    {
        base.Awake();

        RenderSettings.fogColor = mFogColor;
        RenderSettings.skybox = mSkyBox;

        mNumEnemiesSpawned = 0;
    }

    protected override void Start()
    {
        base.Start();

        GameObject CameraGo = transform.FindChild("Camera").gameObject;
        if (CameraGo == null)
        {
            Debug.LogError("Failed to locate the camera object in chapterAmiraView!");
            return;
        }

        CameraViewer viewer = CameraGo.GetComponent<CameraViewer>();
        viewer.Target = mPlayerGo.transform;
        viewer.Distance = 5f;

        Onslaught.Instance.DeactivateMainCamera();
        CameraGo.GetComponent<Camera>().enabled = true;

        GameObject spawnPointsGo = transform.FindChild("SpawnPoints").gameObject;
        // Enumerating a Transform yields only its direct children, so nested spawn points are not
        // collected, and child order sets the spawn order.
        foreach (Transform spawnPointTransform in spawnPointsGo.transform)
        {
            mSpawnPoints.Add(spawnPointTransform);
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    /*********
    * ENEMIES
    * *******/

    // enemy spawning
    void SpawnEnemy()
    {
        // The spawn count doubles as the index of the next spawn point; with three points, the
        // fourth and later clicks do nothing.
        if (mNumEnemiesSpawned < mSpawnPoints.Count)
        {
            GameObject enemyGo = ResourceManager.InstantiateGameObject(
                "EnemyWeakA",
                mSpawnPoints[mNumEnemiesSpawned].transform.position,
                Quaternion.identity,
                transform) as GameObject;
            // The enemy is parented to this chapter, and the spawn point's local rotation is
            // copied onto it as its local rotation.
            enemyGo.transform.localRotation = mSpawnPoints[mNumEnemiesSpawned].transform.localRotation;
            Animation anim = enemyGo.GetComponentInChildren<Animation>();
            anim.Play("IDLE");
            ++mNumEnemiesSpawned;
        }
    }

    void OnGUI()
    {
        if (GUI.Button(
                new Rect(10, 10, 128, 32),
                "Spawn"))
        {
            SpawnEnemy();
        }
        GUI.Label(
            new Rect(150, 10, 120, 32),
            string.Format("Enemies : {0}", mNumEnemiesSpawned));
    }
}
