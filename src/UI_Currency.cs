/*
 * Shows the coin balance. Each enable writes the formatted current coins into the text, and
 * PopText fires the Pop trigger when an animator is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Currency : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text coinsText = default;

    [Header("Text Animator")]
    [SerializeField] private Animator animator = default;

    void OnEnable()
    {
        SetCoinText(GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins));
    }

    #region Text Pulser
    public void PopText()
    {
        // An unassigned animator makes the pulse do nothing instead of throwing.
        if (!animator)
            return;

        animator.SetTrigger("Pop");
    }
    #endregion

    #region Score Text Updated
    /// <summary>
    /// Sets the text of the coins text
    /// </summary>
    /// <param name="_text">String</param>
    public void SetCoinText(string _text)
    {
        coinsText.text = _text;
    }
    #endregion
}
