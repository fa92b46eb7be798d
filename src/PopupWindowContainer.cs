using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One popup layout under PopupWindowUI. The popup queue activates the containers whose popupId
/// matches the popup being shown, fills the labels set here from the popup's LocIDs and wires the
/// confirm and cancel buttons to PopupConfirmed and PopupCancelled. A label or button left unset
/// is skipped, so a container with its own fixed content (free character, jackpot, rate-me) needs
/// none of them.
/// </summary>
public class PopupWindowContainer : MonoBehaviour
{
    /// <summary>
    /// The popup layouts. Serialised by number on the containers and on PopupWindowNotifier, so new
    /// ids go at the end.
    /// </summary>
    public enum PopupIDs
    {
        /// <summary>
        /// Title, message and one OK button.
        /// </summary>
        Default,
        /// <summary>
        /// Title, message, a confirm (yes) and a cancel (no) button.
        /// </summary>
        YesNo,
        /// <summary>
        /// Title and message while something runs; no buttons.
        /// </summary>
        Loading,
        Update,
        FreeCharacter,
        Jackpot,
        FPP,
        Subscription,
        RateMe
    }

    public PopupIDs popupId;

    [Header("Labels filled from the popup's LocIDs")]
    public UILocTextLabel titleLabel;
    public UILocTextLabel messageLabel;
    public UILocTextLabel confirmLabel;
    public UILocTextLabel cancelLabel;

    [Header("Buttons")]
    public Button confirmButton;
    public Button cancelButton;
}
