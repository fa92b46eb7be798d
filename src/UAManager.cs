/*
 * Takes Unity IAP Product data, unpacks the receipt's nested JSON with MiniJson, and stores
 * purchase and subscription details in PlayerPrefs and SaveData. SaveSubscriptionProduct writes
 * each subscription field under a key that ends in the product id. SendSubscriptionEvent reads
 * those same keys back, so it finds values only after a save for that id. Counters for repeat
 * purchases and deaths live in PlayerPrefs and stop growing at fixed caps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class UAManager : MonoBehaviour
{
	const string gpgPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	const string tenjinID = "YOUR_TENJIN_API_KEY";
	public static UAManager instance;
	/// <summary>
	/// The first instance is kept; a later one destroys only this component, not its GameObject.
	/// </summary>
	void Awake()
	{
		if(!instance)
		{
			instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	public static void ValidateRecipt(Product _product)
	{
		string price = _product.metadata.localizedPriceString;
		string currency = _product.metadata.isoCurrencyCode;
		string productId = _product.definition.id;
		// The receipt must decode to an object with "Store" and "Payload" keys, since a missing
		// key makes the indexer throw; the Payload string is itself JSON and is decoded again
		// below.
		Dictionary<string, object> receiptWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);
		if(receiptWrapper != null)
		{
			string store = (string)receiptWrapper["Store"];
			string payload = (string)receiptWrapper["Payload"];
			double revenue;
			double.TryParse(price, out revenue);
			Dictionary<string, object> payloadWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
			string json = (string)payloadWrapper["json"];
			string sig = (string)payloadWrapper["signature"];
			// The payload string itself is the PlayerPrefs key: its previous flag (0 if never
			// seen) is read before the key is set to 1 and saved to disk.
			int hasPurchased = PlayerPrefs.GetInt(payload);
			PlayerPrefs.SetInt(payload, 1);
			PlayerPrefs.Save();
		}
		else
		{
			Debug.LogError("Could not validate purchase, '" + _product.receipt + "' gave null JSON");
			return;
		}
	}

	void CheckForRepeatPurchase()
	{
		int _purchaseCount = PlayerPrefs.GetInt("af_repeatPurchase");
		// Stored counts run 0, 1, 2, 3, 4: a call that reads 3 writes 4, and every later call
		// reads 4 > 3 and returns without writing.
		if(_purchaseCount > 3)
		{
			return;
		}
		PlayerPrefs.SetInt("af_repeatPurchase", _purchaseCount + 1);
		// True only on the call that raises the stored count from 1 to 2.
		if(_purchaseCount + 1 == 2)
		{
			Dictionary<string, string> afEvent = new Dictionary<string, string>();
		}
	}

	public static void DeathMilstones()
	{
		int count = PlayerPrefs.GetInt("af_dies");
		// Counting ends at 52: a call that reads 51 writes 52, and later calls return early.
		if(count > 51)
		{
			return;
		}
		count++;
		PlayerPrefs.SetInt("af_dies", count);
	}


	public static void SaveSubscriptionProduct(Product _product)
	{

		Dictionary<string, object> receiptWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);
		if(receiptWrapper != null)
		{
			string price = _product.metadata.localizedPriceString;
			string currency = _product.metadata.isoCurrencyCode;
			string productId = _product.definition.id;
			string payload = (string)receiptWrapper["Payload"];
			double revenue;
			double.TryParse(price, out revenue);
			// Each key is the field name plus the product id, e.g. "Sub_Payload" + "gold" gives
			// "Sub_Payloadgold", so several products can be stored side by side.
			SaveData.SetSubscriptionString("Sub_CostWithoutCurrency" + productId, price);
			SaveData.SetSubscriptionString("Sub_CurrencyCode" + productId, currency);
			SaveData.SetSubscriptionString("Sub_ProductID" + productId, productId);
			SaveData.SetSubscriptionString("Sub_Payload" + productId, payload);
			SaveData.SetSubscriptionString("Sub_TransactionID" + productId, _product.transactionID);
			Dictionary<string, object> payloadWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
			string json = (string)payloadWrapper["json"];
			string sig = (string)payloadWrapper["signature"];
			SaveData.SetSubscriptionString("Sub_Json" + productId, json);
			SaveData.SetSubscriptionString("Sub_Signature" + productId, sig);

		}
	}
	
	public static void SendSubscriptionEvent(string _productId)
	{
		if(SaveData.CheckForSubscriptionStrings(_productId))
		{

			// Reads back the keys written by SaveSubscriptionProduct, with an empty string as the
			// default for any key that is not set.
			string price = SaveData.GetSubscriptionString("Sub_CostWithoutCurrency" + _productId, string.Empty);
			string currency = SaveData.GetSubscriptionString("Sub_CurrencyCode" + _productId, string.Empty);
			string productId = SaveData.GetSubscriptionString("Sub_ProductID" + _productId, string.Empty);
			string payload = SaveData.GetSubscriptionString("Sub_Payload" + _productId, string.Empty);
			string tID = SaveData.GetSubscriptionString("Sub_TransactionID" + _productId, string.Empty);
			double revenue;
			double.TryParse(price, out revenue);
			string json = SaveData.GetSubscriptionString("Sub_Json" + _productId, string.Empty);
			string sig = SaveData.GetSubscriptionString("Sub_Signature" + _productId, string.Empty);			
		}

	}
	
	void OnApplicationPause(bool pauseStatus)
	{

	}
}
