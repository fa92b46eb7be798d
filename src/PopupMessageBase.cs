using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popup queue. One popup is on screen at a time; the others wait in PopupQueue in the order
/// they came. Showing a popup activates its container (ShowContainer), fills the container's
/// title, message and confirm labels from the popup's LocIDs with its "[0]" substitutions, and
/// shows the popup layer. The container's confirm button closes the popup and runs its confirm
/// action and then closePopup; the cancel button closes it and runs its cancel action and then
/// continueCoroutine. Then the next queued popup shows, or the layer hides when none is left.
/// </summary>
public abstract class PopupMessageBase : MonoBehaviour
{
    #region Types
    /// <summary>
    /// The older name of the text ids the popups use: a popup's message is a LocIDs row, so
    /// MessageLabelIDs.NONE is LocIDs.None and the message fields hold LocIDs.
    /// </summary>
    public static class MessageLabelIDs
    {
        public const LocIDs NONE = LocIDs.None;
    }

    /// <summary>
    /// One popup to show: which container, the texts for its labels, and what its buttons do.
    /// A LocIDs of None leaves that label with the text its container already has, which is how
    /// the popups with their own layout (free character, jackpot, subscription ...) are shown.
    /// </summary>
    [Serializable]
    public class PopupInfo
    {
        public PopupWindowContainer.PopupIDs popupID;

        public LocIDs titleLabelID;
        /// <summary>
        /// Replace "[0]", "[1]" ... in the title.
        /// </summary>
        public string[] titleArgs;

        public LocIDs messageLabelsID;
        /// <summary>
        /// Used instead of messageLabelsID on Android when set (PopupWindowNotifierWithPopulate).
        /// </summary>
        public LocIDs messageOverrideAndroid;
        /// <summary>
        /// Replace "[0]", "[1]" ... in the message.
        /// </summary>
        public string[] messageArgs;

        public LocIDs confirmLabelID;

        /// <summary>
        /// Run when the confirm button closes the popup.
        /// </summary>
        [NonSerialized] public Action confirmAction;
        /// <summary>
        /// Run when the cancel button closes the popup.
        /// </summary>
        [NonSerialized] public Action cancelAction;
        /// <summary>
        /// Run after confirmAction: the flow that goes on once the popup was accepted.
        /// </summary>
        [NonSerialized] public Action closePopup;
        /// <summary>
        /// Run after cancelAction: the flow that goes on once the popup was dismissed.
        /// </summary>
        [NonSerialized] public Action continueCoroutine;

        public PopupInfo()
        {
        }

        /// <param name="_title">Title text (None keeps the container's own).</param>
        /// <param name="_titleArgs">Substitutions for the title's "[0]" ...</param>
        /// <param name="_message">Message text (None keeps the container's own).</param>
        /// <param name="_confirmLabel">Confirm button text (None keeps the container's own).</param>
        /// <param name="_popupID">The container to show.</param>
        /// <param name="_messageArgs">Substitutions for the message's "[0]" ...</param>
        /// <param name="_confirm">Run when the popup is confirmed.</param>
        /// <param name="_cancel">Run when the popup is cancelled.</param>
        public PopupInfo(LocIDs _title, string[] _titleArgs, LocIDs _message, LocIDs _confirmLabel, PopupWindowContainer.PopupIDs _popupID, string[] _messageArgs = null, Action _confirm = null, Action _cancel = null)
        {
            titleLabelID = _title;
            titleArgs = _titleArgs;
            messageLabelsID = _message;
            confirmLabelID = _confirmLabel;
            popupID = _popupID;
            messageArgs = _messageArgs;
            confirmAction = _confirm;
            cancelAction = _cancel;
        }
    }
    #endregion

    /// <summary>
    /// The popups waiting behind the one on screen.
    /// </summary>
    public Queue<PopupInfo> PopupQueue = new Queue<PopupInfo>();

    /// <summary>
    /// The popup on screen, or null.
    /// </summary>
    protected PopupInfo currentPopup;

    /// <summary>
    /// True while a closed popup's actions run; the queue moves on once they are done.
    /// </summary>
    private bool runningActions;

    private readonly HashSet<PopupWindowContainer> wiredContainers = new HashSet<PopupWindowContainer>();

    #region Queue
    /// <summary>
    /// Shows the popup now when none is on screen, otherwise queues it behind the others.
    /// </summary>
    public void PopupOrQueue(PopupInfo _info)
    {
        if (_info == null)
        {
            return;
        }

        // A popup whose layer was hidden from outside (Hide called directly) counts as closed.
        if (currentPopup != null && !IsShowing())
        {
            currentPopup = null;
        }

        PopupQueue.Enqueue(_info);

        if (currentPopup == null && !runningActions)
        {
            ContinueQueue();
        }
    }

    /// <summary>
    /// Shows (or queues) the container with this id as it is, with no texts or actions.
    /// </summary>
    public void PopupOrQueue(PopupWindowContainer.PopupIDs _popupId)
    {
        PopupOrQueue(new PopupInfo { popupID = _popupId });
    }

    /// <summary>
    /// The confirm button: closes the popup on screen, runs its confirm action and closePopup,
    /// then shows the next one.
    /// </summary>
    public void PopupConfirmed()
    {
        PopupInfo info = currentPopup;
        currentPopup = null;

        if (info != null)
        {
            RunActions(info.confirmAction, info.closePopup);
        }

        ContinueQueue();
    }

    /// <summary>
    /// The cancel button: closes the popup on screen, runs its cancel action and
    /// continueCoroutine, then shows the next one.
    /// </summary>
    public void PopupCancelled()
    {
        PopupInfo info = currentPopup;
        currentPopup = null;

        if (info != null)
        {
            RunActions(info.cancelAction, info.continueCoroutine);
        }

        ContinueQueue();
    }

    /// <summary>
    /// What confirming does by itself: closes the popup on screen (without running its actions)
    /// and shows the next one. Called from inside a confirm action it does nothing more, because
    /// that popup is already closing and the queue moves on when the action returns.
    /// </summary>
    public void DefaultConfirmCallback()
    {
        if (runningActions)
        {
            return;
        }

        currentPopup = null;
        ContinueQueue();
    }

    private void RunActions(Action _first, Action _second)
    {
        runningActions = true;
        try
        {
            _first?.Invoke();
            _second?.Invoke();
        }
        finally
        {
            runningActions = false;
        }
    }

    /// <summary>
    /// With nothing on screen: shows the next queued popup, or hides the layer when the queue is
    /// empty. Does nothing while a popup is on screen (an action may have shown one already).
    /// </summary>
    private void ContinueQueue()
    {
        if (currentPopup != null)
        {
            return;
        }

        if (PopupQueue.Count > 0)
        {
            ShowPopup(PopupQueue.Dequeue());
        }
        else if (IsShowing())
        {
            Hide();
        }
    }
    #endregion

    #region Showing
    private void ShowPopup(PopupInfo _info)
    {
        currentPopup = _info;

        PopupWindowContainer container = ShowContainer(_info.popupID);
        if (container != null)
        {
            WireButtons(container);
            FillLabel(container.titleLabel, _info.titleLabelID, _info.titleArgs);
            FillLabel(container.messageLabel, _info.messageLabelsID, _info.messageArgs);
            FillLabel(container.confirmLabel, _info.confirmLabelID, null);

            // The cancel label keeps its own line; refreshing it follows the current language.
            if (container.cancelLabel != null && container.cancelLabel.isTranslated)
            {
                container.cancelLabel.RefreshText();
            }
        }
        else
        {
            Debug.LogWarning("No popup container for " + _info.popupID);
        }

        Show();
    }

    private void FillLabel(UILocTextLabel _label, LocIDs _id, string[] _substitutions)
    {
        if (_label == null || _id == LocIDs.None)
        {
            return;
        }

        _label.isTranslated = true;
        _label.SetSubstituteStrings(_substitutions);
        _label.SetCSVLineNo((int)_id);
    }

    /// <summary>
    /// Connects a container's buttons to the queue the first time it is shown.
    /// </summary>
    private void WireButtons(PopupWindowContainer _container)
    {
        if (!wiredContainers.Add(_container))
        {
            return;
        }

        if (_container.confirmButton != null)
        {
            _container.confirmButton.onClick.AddListener(PopupConfirmed);
        }

        if (_container.cancelButton != null)
        {
            _container.cancelButton.onClick.AddListener(PopupCancelled);
        }
    }
    #endregion

    #region Overridable
    /// <summary>
    /// Activates the container for _popupId (deactivating the others) and returns it; null when
    /// there is none.
    /// </summary>
    protected virtual PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId)
    {
        PopupWindowContainer shown = null;
        PopupWindowContainer[] containers = GetComponentsInChildren<PopupWindowContainer>(true);

        for (int i = 0; i < containers.Length; i++)
        {
            bool match = containers[i].popupId == _popupId && shown == null;
            containers[i].gameObject.SetActive(match);
            if (match)
            {
                shown = containers[i];
            }
        }

        return shown;
    }

    /// <summary>
    /// Puts the popup layer on screen.
    /// </summary>
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Takes the popup layer off screen.
    /// </summary>
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual bool IsShowing()
    {
        return gameObject.activeSelf;
    }
    #endregion
}
