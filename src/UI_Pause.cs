/*
 * Pausing sets the Paused state, stops scaled time and fades audio over 0.3 seconds; resuming
 * restores the previous state, and returning to the menu first restores a time scale of 1.
 */
using UnityEngine;

public class UI_Pause : MonoBehaviour
{

    private void OnEnable()
    {
        GameManager.Instance.SetGameState(GameState.Paused);
        Time.timeScale = 0;
        AudioController.PauseAll(.3f);
    }

    public void ResumeGame()
    {
        GameManager.Instance.SetGameState(GameManager.previousState);
        Time.timeScale = 1;
        AudioController.UnpauseAll(.3f);
        PanelManager.Instance.DisableScreen(PanelID.Pause);
	}

    public void ReturnToMenu()
    {
        Time.timeScale = 1;
        PanelManager.Instance.DisableScreen(PanelID.HUD);
        PanelManager.Instance.DisableScreen(PanelID.Distance);
        GameManager.Instance.ReturnToMenu(PanelID.Pause, true);
        AudioController.UnpauseAll(.3f);

        // Leaving a minigame replaces the player's upgrades with a fresh system.
        if (MinigameManager.minigameActive)
        {
            Player.Instance.upgradeSystem = new UpgradeSystem();
        }
    }

}
