/*
 * Drives a three-panel rating popup. Each enable resets it to the enjoying panel, and hides the
 * later button when SaveData.RateMeLater() reports true. Feedback buttons pass an index, which
 * becomes a rating name in an analytics event before the popup window is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RateMePopup : MonoBehaviour
{
    private enum RatingType
    {
        Not_Fun,
        Too_Many_Ads,
        Too_Hard,
    }

    [Header("GameObjects")]
    [SerializeField] private GameObject enjoyingPanel;
    [SerializeField] private GameObject rateUsPanel;
    [SerializeField] private GameObject dislikePanel;

    [Header("Later Button")]
    [SerializeField] private GameObject laterButton;

    private void OnEnable()
    {
        ResetPopup();
        if (SaveData.RateMeLater())
            laterButton.SetActive(false);
    }

    private void ResetPopup()
    {
        enjoyingPanel.SetActive(true);
        rateUsPanel.SetActive(false);
        dislikePanel.SetActive(false);
    }

    public void SendFeedback(int _index)
    {
        // The index maps by declaration order: 0 is Not_Fun, 1 is Too_Many_Ads and 2 is Too_Hard.
        // An out-of-range int still casts, and its ToString gives the number.
        RatingType ratingType = (RatingType)_index;
        Dictionary<string, object> analyticsParams = new Dictionary<string, object> { { "Feedback:", ratingType.ToString() } };
        AnalyticsManager.PayloadCustomEvent("Feedback Given", analyticsParams);
        PopupWindowUI.instance.Hide();
    }

    public void RateMeSeen()
    {
        SaveData.SetRateMeSeen();
    }

    public void RateMeLater()
    {
        SaveData.SetRateMeLater();
    }
}
