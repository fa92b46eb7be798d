/*
 * Popup window that shows one child container at a time and toggles the Popups panel through
 * PanelManager. The first instance to wake becomes the static instance, and every instance starts
 * inactive. When disabled, it asks GameManager to show the upgrades tutorial if needed.
 */
using UnityEngine;


public class PopupWindowUI : PopupMessageBase
{
	public static PopupWindowUI instance;

	PopupWindowContainer[] popups;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}

		gameObject.SetActive (false);
	}

	void OnDisable()
	{
		GameManager.Instance.ShowUpgradesFTUEIfNeccessary();
	}

	protected override PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId)
	{
		PopupWindowContainer popupShown = null;

		// Children, including inactive ones, are collected once, so containers added later are not
		// found.
		if (popups == null)
		{
			popups = GetComponentsInChildren<PopupWindowContainer>(true);
		}

		for (int i = 0; i < popups.Length; i++)
		{
			PopupWindowContainer popup = popups[i];

			if (popup.popupId == _popupId)
			{
				// Every container whose ID matches is activated; the last match is returned, or
				// null if none match.
				popup.gameObject.SetActive(true);
				popupShown = popup;
			}
			else
			{
				popup.gameObject.SetActive(false);
			}
		}

		return popupShown;
	}

	public override void Show()
	{
		PanelManager.Instance.EnableScreen (PanelID.Popups);
	}

	public override void Hide()
	{
		PanelManager.Instance.DisableScreen (PanelID.Popups);
	}

	public override bool IsShowing()
	{
		return PanelManager.Instance.IsScreenEnabled (PanelID.Popups);
	}
}
