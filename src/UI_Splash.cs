/*
 * Shows the splash with the 3D background, hides any spawned menu character and requests a
 * rewarded ad early. Proceeding starts the game directly for players who have not finished the
 * first-time tutorial and otherwise opens the main menu.
 */
using UnityEngine;

public class UI_Splash : MonoBehaviour
{
    private void OnEnable()
    {
        UI3DBackground.Instance.ToggleVisibility(true);

        if (UICharacterSpawner.Instance.currentCharacter)
        {
            UICharacterSpawner.Instance.ToggleCharacterState(false);
        }

        AdManager.RequestIncentivizedAd();
	}

    public void ProceedToGame()
    {
        if (!SaveData.ISFTUEComplete())
        {
            PanelManager.Instance.DisableScreen(PanelID.Splash);
            UIManager.UI_MainMenu.StartGame();
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.Splash, PanelID.MainMenu);
        }
    }


}
