/*
 * A one-shot cinema clip that applies one change to the running game, chosen by ChangeAction, when
 * the clip starts, and asks to end on its first update. The changes toggle the main camera's
 * CameraFollow script or the HUD's chapterBaseGUI script. They can also set the player's AIEnabled
 * flag, or PauseAI on the boss or on every enemy that CinemaManager.GetEnemies returns. Each
 * target is looked up fresh on every call, by tag, through a pair of helpers: one finds the
 * GameObject and the other fetches its component. A missing target makes the change do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CinemaChangeGameStateClip : CinemaClipBase
{
    public enum ChangeType
    {
        /// <summary>
        /// None has no case in the switch in OnStartClip, so the clip starts and ends without
        /// changing anything.
        /// </summary>
        None,
        EnableGameCameraControl,
        DisableGameCameraControl,
        EnableHUD,
        DisableHUD,
        EnablePlayerAI,
        DisablePlayerAI,
        EnableBossAI,
        DisableBossAI,
        EnableEnemyAI,
        DisableEnemyAI,
        HideActiveEnemies
    }

    public ChangeType ChangeAction = ChangeType.None;

    static CinemaChangeGameStateClip()
    {
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaChangeGameStateClip>();

        descriptor.UiName = "Change Game State";
        descriptor.Tooltip = "Changes the state of the game";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        switch (ChangeAction)
        {
            case ChangeType.EnableGameCameraControl:    EnableGameCameraControl();  break;
            case ChangeType.DisableGameCameraControl:   DisableGameCameraControl(); break;
            case ChangeType.EnableHUD:                  EnableHud();                break;
            case ChangeType.DisableHUD:                 DisableHud();               break;
            case ChangeType.EnablePlayerAI:             EnablePlayerAI();           break;
            case ChangeType.DisablePlayerAI:            DisablePlayerAI();          break;
            case ChangeType.EnableBossAI:               EnableBossAI();             break;
            case ChangeType.DisableBossAI:              DisableBossAI();            break;
            case ChangeType.EnableEnemyAI:              EnableEnemyAI();            break;
            case ChangeType.DisableEnemyAI:             DisableEnemyAI();           break;
            case ChangeType.HideActiveEnemies:          HideActiveEnemies();        break;
        }
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        // The change was already applied in OnStartClip, so nothing is left to run, and the base
        // update is not consulted.
        bool endClip = true;

        return endClip;
    }

    private void EnableGameCameraControl()
    {
        CameraFollow script = GetMainCameraScript();

        if (script != null)
        {
            script.enabled = true;
            // Runs the camera script's LateUpdate once straight away instead of waiting for the
            // engine's next LateUpdate pass.
            script.LateUpdate();
        }
    }

    private void DisableGameCameraControl()
    {
        CameraFollow script = GetMainCameraScript();

        if (script != null)
        {
            script.enabled = false;
        }
    }

    private void EnableHud()
    {
        chapterBaseGUI script = GetHud();

        if (script != null)
        {
            script.enabled = true;
        }
    }

    private void DisableHud()
    {
        chapterBaseGUI script = GetHud();

        if (script != null)
        {
            script.enabled = false;
        }
    }

    private void EnablePlayerAI()
    {
        amiraController script = GetPlayerScript();

        if (script != null)
        {
            script.AIEnabled = true;
        }
    }

    private void DisablePlayerAI()
    {
        amiraController script = GetPlayerScript();

        if (script != null)
        {
            script.AIEnabled = false;
        }
    }

    private void EnableBossAI()
    {
        enemyController script = GetBossScript();

        if (script != null)
        {
            // Boss and enemy AI are switched through PauseAI, which is the inverse of enabled, so
            // enabling sets it to false.
            script.PauseAI = false;
        }
    }

    private void DisableBossAI()
    {
        enemyController script = GetBossScript();

        if (script != null)
        {
            script.PauseAI = true;
        }
    }

    private void EnableEnemyAI()
    {
        // GetEnemies returns a new list that is never null, so when there are no enemies this loop
        // runs zero times.
        List<enemyController> controllers = CinemaManager.GetEnemies();

        for (int i = 0; i < controllers.Count; i++)
        {
            enemyController controller = controllers[i];

            controller.PauseAI = false;
        }
    }

    private void DisableEnemyAI()
    {
        List<enemyController> controllers = CinemaManager.GetEnemies();

        for (int i = 0; i < controllers.Count; i++)
        {
            enemyController controller = controllers[i];

            controller.PauseAI = true;
        }
    }

    private void HideActiveEnemies()
    {
        List<enemyController> controllers = CinemaManager.GetEnemies();

        for (int i = 0; i < controllers.Count; i++)
        {
            enemyController controller = controllers[i];

            // Only enemies whose AI is not paused are removed. Enemies paused earlier, for example
            // by DisableEnemyAI, stay in place.
            if (!controller.PauseAI)
            {
                // Disable controller, that is suppose to destroy this game object.
                controller.Die(false, true);
            }
        }
    }

    private GameObject GetMainCameraObject()
    {
        // FindGameObjectWithTag only returns active objects, so an inactive camera, HUD, player or
        // boss is treated as missing.
        GameObject gameObject = GameObject.FindGameObjectWithTag("MainCamera");

        return gameObject;
    }

    private CameraFollow GetMainCameraScript()
    {
        CameraFollow script = null;

        GameObject gameObject = GetMainCameraObject();

        if (gameObject != null)
        {
            script = gameObject.GetComponent<CameraFollow>();
        }

        return script;
    }

    private GameObject GetHudObject()
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag("HUD");

        return gameObject;
    }

    private chapterBaseGUI GetHud()
    {
        chapterBaseGUI script = null;

        GameObject gameObject = GetHudObject();

        if (gameObject != null)
        {
            script = gameObject.GetComponent<chapterBaseGUI>();
        }
        else
        {
            // Unlike the other lookups, a missing HUD is logged as an error. The caller still
            // receives null and skips the change.
            Debug.LogError("Could not find the HUD object!");
        }

        return script;
    }

    private GameObject GetChapterObject()
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag("Chapter");

        return gameObject;
    }

    private chapterBase GetChapterScript()
    {
        chapterBase script = null;

        GameObject gameObject = GetChapterObject();

        if (gameObject != null)
        {
            script = gameObject.GetComponent<chapterBase>();
        }

        return script;
    }

    private GameObject GetPlayerObject()
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag("Player");

        return gameObject;
    }

    private amiraController GetPlayerScript()
    {
        amiraController script = null;

        GameObject gameObject = GetPlayerObject();

        if (gameObject != null)
        {
            script = gameObject.GetComponent<amiraController>();
        }

        return script;
    }

    private GameObject GetBossObject()
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag("Boss");

        return gameObject;
    }

    private enemyController GetBossScript()
    {
        enemyController script = null;

        GameObject gameObject = GetBossObject();

        if (gameObject != null)
        {
            script = gameObject.GetComponent<enemyController>();
        }

        return script;
    }
}
