/*
 * Static state shared by every cinema in the scene. It tracks which CinemaControllers are playing
 * and lazily builds one white fade texture. It also keeps a registry of objects that cinemas have
 * deactivated, so they can still be found by name or tag even though Unity's scene searches skip
 * inactive objects. Reset reactivates every registered object and forgets all playing cinemas.
 * GetEnemies gathers enemy controllers from the spawn manager when there is one, or from the whole
 * scene otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CinemaManager
{
    private static List<CinemaController> mPlayingCinemaControllers = new List<CinemaController>();

    private static Texture2D mFadeTexture = null;

    private static List<GameObject> mDisabledObjects = new List<GameObject>();

    // Interface methods

    public static bool InAttractMode
    {
        get
        {
            bool result = false;

            // Without an Onslaught instance the game is treated as not being in attract mode.
            onslaughtMain gameScript = Onslaught.Instance;

            if (gameScript != null)
            {
                result = gameScript.AttractMode;
            }

            return result;
        }
    }

    public static bool IsCinemaPlaying
    {
        get
        {
            // True while at least one registration remains. RegisterPlayingCinema does not skip
            // duplicates, so a controller registered twice counts until it has been removed twice.
            return mPlayingCinemaControllers.Count > 0 ? true : false;
        }
    }

    public static Texture2D GetFadeTexture()
    {
        if (mFadeTexture == null)
        {
            // Built once on first request and reused: a single white pixel, uploaded by Apply.
            mFadeTexture = new Texture2D(1, 1);
	        mFadeTexture.SetPixel(0, 0, Color.white);
	        mFadeTexture.Apply();
        }

        return mFadeTexture;
    }

    public static void AddDisabledObject(GameObject obj)
    {
        // Null and already-listed objects are ignored, so each object appears at most once.
        if (obj != null && !mDisabledObjects.Contains(obj))
        {
            mDisabledObjects.Add(obj);
        }
    }

    public static void RemoveDisabledObject(GameObject obj)
    {
        if (obj != null)
        {
            mDisabledObjects.Remove(obj);
        }
    }

    public static void ResetDisabledObjects()
    {
        for (int i = 0; i < mDisabledObjects.Count; i++)
        {
            GameObject obj = mDisabledObjects[i];

            // Entries whose objects were destroyed compare equal to null in Unity and are skipped.
            // The whole list is cleared afterwards either way.
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }

        mDisabledObjects.Clear();
    }

    public static GameObject FindDisabledObjectByName(string name)
    {
        GameObject result = null;

        for (int i = 0; i < mDisabledObjects.Count; i++)
        {
            GameObject obj = mDisabledObjects[i];

            // Returns the first match, in the order the objects were added.
            if (obj != null && obj.name == name)
            {
                result = obj;
                break;
            }
        }

        return result;
    }

    public static GameObject FindDisabledObjectByTag(string tag)
    {
        GameObject result = null;

        for (int i = 0; i < mDisabledObjects.Count; i++)
        {
            GameObject obj = mDisabledObjects[i];

            if (obj != null && obj.tag.CompareTo(tag) == 0)
            {
                result = obj;
                break;
            }
        }

        return result;
    }

    public static List<enemyController> GetEnemies()
    {
        // Always returns a new list, which is empty rather than null when nothing is found.
        List<enemyController> controllers = new List<enemyController>();

        enemySpawnManager spawnManager = GetSpawnManager();

        if (spawnManager != null)
        {
            AddEnemyControllersToList(controllers, spawnManager, enemyController.EnemyType.Weak);
            AddEnemyControllersToList(controllers, spawnManager, enemyController.EnemyType.Strong);
            AddEnemyControllersToList(controllers, spawnManager, enemyController.EnemyType.Commander);
        }

        else
        {
            // FindObjectsOfType only returns active objects, so inactive enemies are left out on
            // this path.
            Object[] objects = Object.FindObjectsOfType(typeof(enemyController));

            for (int i = 0; i < objects.Length; i++)
            {
                enemyController controller = objects[i] as enemyController;

                controllers.Add(controller);
            }
        }


        return controllers;
    }

    public static void Reset()
    {
        ResetDisabledObjects();

        mPlayingCinemaControllers.Clear();
    }

    public static void RegisterPlayingCinema(CinemaController controller)
    {
        mPlayingCinemaControllers.Add(controller);
    }

    public static void UnregisterPlayingCinema(CinemaController controller)
    {
        mPlayingCinemaControllers.Remove(controller);
    }

    // Application dependent methods

    /// <summary>
    /// Get "Enemy Spawn Manager".
    /// </summary>
    /// <returns></returns>
    private static enemySpawnManager GetSpawnManager()
    {
        enemySpawnManager result = null;

        var obj = GameObject.FindWithTag("Enemy Spawn Manager");

        if (obj != null)
        {
            result = obj.GetComponent<enemySpawnManager>();
        }

        return result;
    }

    private static void AddEnemyControllersToList(List<enemyController> controllers, enemySpawnManager spawnManager, enemyController.EnemyType type)
    {
        List<enemyController> enemies = spawnManager.GetSpawnedEnemies(type);

        for (int i = 0; i < enemies.Count; i++)
        {
            enemyController controller = enemies[i];

            // Null entries in the spawn manager's lists are dropped.
            if (controller != null)
            {
                controllers.Add(controller);
            }
        }
    }
}
