/*
 * Store button for one product. On enable it fills the cost and quantity from IAPManager, and for
 * subscriptions it fills the terms and button text from localised strings, with the price put in
 * place of "(X)". PurchaseIAP shows the loading screen and starts the purchase; both outcomes hide
 * it and turn the 3D camera back on, and a failure also queues a popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPurchaseButton : MonoBehaviour 
{
	[Header("Text Hookup")]
	[SerializeField] private Text costText;
	[SerializeField] private Text quantityText;

	[Header("Product ID")]
	public string IAP_ID;

	[Header("Subscription")]
	//[Will show the extra bits]
	[SerializeField] private bool isSubscription = false;
	//[Will populate the extra text box Items]
	[SerializeField] private Text terms;

	void OnEnable()
	{
		if(costText != null)
			costText.text = IAPManager.GetCostText(IAP_ID);

		if(quantityText != null)
			quantityText.text = IAPManager.GetProductQuantity(IAP_ID).ToString();


		//Subscription Button
		if(isSubscription)
		{
			string termsTxt = LocManager.instance.Get(LocIDs.Sub_Summary);

			// Replace swaps every occurrence of "(X)" for the price text.
			termsTxt = termsTxt.Replace("(X)", IAPManager.GetCostText(IAP_ID));
			
			terms.text = termsTxt;

			string costString = LocManager.instance.Get(LocIDs.Sub_Button);

			costString = costString.Replace("(X)",IAPManager.GetCostText(IAP_ID));

			// Overwrites the plain cost set above; for a subscription, costText must be assigned,
			// because this line has no null check.
			costText.text = costString;
		}
	}
	
	/// <summary>
	/// Virtual, so a subclass can override how the purchase starts.
	/// </summary>
	public virtual void PurchaseIAP()
	{
		PanelManager.Instance.EnableScreen(PanelID.Loading);
		IAPManager.BuyProduct(IAP_ID, PurchaseSuccesful, PurchaseFailed);
	}

	void PurchaseSuccesful(string _result)
	{
		PanelManager.Instance.DisableScreen(PanelID.Loading);
		UIManager.Instance.Toggle3DCamera(true);
	}

	void PurchaseFailed(string _result)
	{
		PanelManager.Instance.DisableScreen(PanelID.Loading);
		UIManager.Instance.Toggle3DCamera(true);
		var info = new PopupMessageBase.PopupInfo(LocIDs.Purcahse_Failed,null,LocIDs.Purcahse_Failed,LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default);
		PopupWindowUI.instance.PopupOrQueue(info);
		Debug.Log("IAP Purchase Failed: " + _result);
	}

    private void Start()
    {
        // Start runs once, after the first OnEnable, so the button is hidden then and stays
        // visible if it is enabled again later.
        gameObject.SetActive(false);
    }
}
