/*
 * Drives the settings panel: the mute and haptic toggles write the saved state and refresh their
 * labels, and reset asks for confirmation, then wipes and reloads all save data before returning
 * to the splash screen. Debug buttons unlock content or toggle god mode, and Start adjusts which
 * child objects are visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UI_Settings : MonoBehaviour
{
	[Header("Text Hookup")]
	[SerializeField]
	private Text muteButtonText;

	[SerializeField]
	private Text hapticButtonText;

	[SerializeField]
	private Text debugGodModeButtonText;

	void OnEnable()
	{
		SetMuteAndHapticText();
	}

	void Start()
	{
		SetMuteAndHapticText();

		// The array lists only active transforms, with this object first, in hierarchy order, so
		// the fixed indices depend on the exact hierarchy and need at least 42 entries.
		Transform[] children = transform.GetComponentsInChildren<Transform>();
		children[41].gameObject.SetActive(false);
		children[29].gameObject.SetActive(false);
		for (int i = 0; i < children.Length; i++)
		{
			Debug.Log("GameMenuControl设置="+children[i].name+"=i="+i);
			if (children[i].name == "Panel_Coins" || children[i].name == "GameCenterButton")
			{
				children[i].gameObject.SetActive(true);
			}
			if (children[i].name == "Image_PlusCoins")
			{
				children[i].gameObject.SetActive(false);
			}
		}


	}

	public void RestorePurchases()
	{

		IAPManager.RestoreTransactions();
	}

	public void SetMuteAndHapticText()
	{
		muteButtonText.text = SaveData.IsGameMuted() ? LocManager.instance.Get(LocIDs.Generic_Unmute) : LocManager.instance.Get(LocIDs.Generic_Mute);

		string hapticState = SaveData.AreHapticsOff() ? LocManager.instance.Get(LocIDs.Generic_Off) : LocManager.instance.Get(LocIDs.Generic_On);
		hapticButtonText.text = LocManager.instance.Get(LocIDs.Generic_Haptic) + ":" + hapticState;
	}

	public void ToggleMute()
	{
		bool isMuted = SaveData.IsGameMuted();

		// A saved value of 1 means muted and 0 means unmuted, and the global volume follows it.
		if (isMuted)
		{
			SaveData.SetMutedState(0);
			AudioController.SetGlobalVolume(1);
		}
		else
		{
			SaveData.SetMutedState(1);
			AudioController.SetGlobalVolume(0);
		}

		SetMuteAndHapticText();
	}

	public void ToggleHaptics()
	{
		var hapticState = SaveData.AreHapticsOff();

		if (hapticState)
		{
			SaveData.SetHapticState(0);
			GameManager.hapticsOff = false;
		}
		else
		{
			SaveData.SetHapticState(1);
			GameManager.hapticsOff = true;
		}

		SetMuteAndHapticText();
	}

	public void ResetDataPopup()
	{
		// ResetAllPlayerData is passed to the yes/no popup as its callback, so nothing is cleared
		// until the popup invokes it.
		PopupMessageBase.PopupInfo popInfo = new PopupMessageBase.PopupInfo(LocIDs.Settings_ResetData, null, LocIDs.Popup_ResetData, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, null, ResetAllPlayerData);
		PopupWindowUI.instance.PopupOrQueue(popInfo);
	}

	void ResetAllPlayerData()
	{
		PopupMessageBase.PopupInfo popInfo = new PopupMessageBase.PopupInfo(LocIDs.Purchase_Successful, null, LocIDs.Settings_Resetting, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Loading);
		PopupWindowUI.instance.PopupOrQueue(popInfo);

		// Run by the PanelManager: DisableAllScreens turns this panel off, which would stop a
		// coroutine of its own before the splash is shown.
		PanelManager.Instance.StartCoroutine(ResetData());
	}

	IEnumerator ResetData()
	{
		SaveData.ClearAllData();
		// Reloading after the wipe makes the in-memory data match the now-empty save.
		DataManager.Instance.LoadSaveData();

		CurrencyManager.CurrentCoins = 0;
		Player.Instance.upgradeSystem = new UpgradeSystem();

		EnemyManager.Instance.ResetValuesForGameReset();
		UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Normal);
		GameManager.Instance.RemoveHighscoreMarker();

		var offlineCoins = GameManager.Instance.GetCoinsPerMinuteOffline();
		UIManager.UI_MainMenu.SetOfflineCoinsText(GameManager.Instance.GetCurrencyForUI(offlineCoins) + "/分钟");

		// The loading popup stays up for one second; WaitForSeconds counts scaled time, so this
		// step needs Time.timeScale above zero.
		yield return new WaitForSeconds(1);
		PopupWindowUI.instance.Hide();
		PanelManager.Instance.DisableAllScreens(false);

		// Waiting to the end of the frame enables the splash only after the frame in which every
		// screen was turned off.
		yield return new WaitForEndOfFrame();

		PanelManager.Instance.EnableScreen(PanelID.Splash);
		OwlLogic.Instance.ToggleOwlState(false);
	}

	public void DebugUnlockAllCharacters()
	{
		for (int i = 0; i < DataManager.characterStrings.Count; i++)
		{
			SaveData.UnlockCharacter(DataManager.characterStrings[i]);
		}
	}

	public void DebugUnlockAllTorches()
	{
		for (int i = 0; i < DataManager.torchStrings.Count; i++)
		{
			SaveData.UnlockTorch(DataManager.torchStrings[i]);
		}
	}

	public void ToggleGodMode()
	{
		Player.Instance.godMode = !Player.Instance.godMode;
		debugGodModeButtonText.text = Player.Instance.godMode ? "God Mode: On" : "God Mode: Off";
	}
}
