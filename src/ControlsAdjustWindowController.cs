/*
 * Ends control adjustment on any confirm or cancel key: clears the adjusting flag, reads the
 * button positions, saves, then hands control back to the game manager.
 */
using UnityEngine;

public class ControlsAdjustWindowController : WindowController
{
    private void Update()
    {
        if ((Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) || Input.GetKeyDown(KeyCode.Escape))
        {
            this.Continue();
        }
    }

    public void Continue()
    {
        Singleton<GameManager>.Instance.adjustingControls = false;
        this.DeactivateWindow();
        Singleton<GameManager>.Instance.ReadButtonPositions();
        SaveLoad.Save();
        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }
}
