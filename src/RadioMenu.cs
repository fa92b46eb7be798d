/*
 * One switchable screen in a radio group. Selecting activates the object, fires OnSelect, sets the
 * button animator's Selected flag and plays the on animation. Deselecting fires OnDeselect, clears
 * the flag and plays the off animation, leaving the object active until DisableRadioMenu runs.
 * DisableRadioMenu deactivates the object only when a deselect is pending; otherwise it replays
 * the on animation.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class RadioMenu : MonoBehaviour
{
    [SerializeField]
    private string onAnim = "On";
    [SerializeField]
    private string offAnim = "Off";
    [SerializeField]
    private Animator radioButtonAnimator;
    private Animator anim;
    private bool initialized;
    private bool selected;
    private bool awaitingDisable;
    public UnityEvent OnSelect;
    public UnityEvent OnDeselect;

    public void Initialize(bool _selected)
    {
        // Later calls return at once, so the first caller's selection choice is the one that
        // sticks.
        if (initialized)
        {
            return;
        }
        anim = GetComponent<Animator>();
        // Cleared first so that SelectRadioMenu below is not skipped by its already-selected
        // check.
        selected = false;
        initialized = true;
        if (_selected)
        {
            SelectRadioMenu();
        }
        else
        {
            DeselectRadioMenu();
        }
    }

    public void SelectRadioMenu()
    {
        if (selected)
        {
            return;
        }
        OnSelect.Invoke();
        selected = true;
        awaitingDisable = false;
        gameObject.SetActive(true);
        if (radioButtonAnimator)
        {
            radioButtonAnimator.SetBool("Selected", true);
        }
        if (anim)
        {
            anim.Play(onAnim, 0, 0.0f);
        }
    }

    /// <summary>
    /// Trigger on deselect
    /// </summary>
    public void DeselectRadioMenu()
    {
        OnDeselect.Invoke();
        selected = false;
        awaitingDisable = true;
        if (radioButtonAnimator)
        {
            radioButtonAnimator.SetBool("Selected", false);
        }
        // An inactive object, or one without an Animator, is turned off at once because no off
        // animation can play on it.
        if (anim && gameObject.activeSelf)
        {
            anim.Play(offAnim, 0, 0.0f);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void DisableRadioMenu()
    {
        if (awaitingDisable)
        {
            gameObject.SetActive(false);
            awaitingDisable = false;
        }
        else if (anim)
        {
            anim.Play(onAnim, 0, 0.0f);
        }
    }
}
