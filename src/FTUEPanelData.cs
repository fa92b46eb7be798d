/*
 * Serializable inspector record pairing a panel object with an animator and the name of an
 * animation to play.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FTUEPanelData
{
    [Header("Panel To Open")]
    public GameObject panel;

    [Header("Animator")]
    public Animator animator;

    [Header("Animation To Play")]
    public string animToPlay;
}
