using UnityEngine;

using UnityEngine.Purchasing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Field names must match the Google Play purchase JSON keys exactly, since Json.NET binds by name.
/// </summary>
public class INAPP_PURCHASE_DATA
{
	public 	string 		orderId;
	public 	string 		packageName;
	public	string 		productId;
	public 	System.Double purchaseTime;
	public 	int 		purchaseState;
	public 	string 		purchaseToken;
}

/// <summary>
/// Payload layout for Google Play: json holds the purchase data as a string of further JSON, signed
/// by signature.
/// </summary>
public class AndroidPayloadData
{
	public 	string 		json;
	public 	string 		developerPayload;
	public 	string 		signature;
}

// Represents the receipt from purchase
public class AndroidPurchaseVerifier : AbstractPurchaseVerifier
{
	public AndroidPayloadData payloadData { get;  private set;}

	INAPP_PURCHASE_DATA _inappPurchaseData;

	public override void Set(PurchaseEventArgs args)
	{
		base.Set(args);

		// The receipt consists of these fields:
	    // Store – The store where the app was purchased. Set to either GooglePlay or AppleAppStore.
		// TransactionID – A unique transaction id. Set to the value of purchase.orderId in Google Receipts and SKPaymentTransaction.transactionIdentifier in iOS 7+ and the value of SKPaymentTransaction.originalTransaction.transactionIdentifier in iOS 6.
		// Payload – The payload of the purchase, in a store specific format (the Java receipt field value in the case of Google Play). Extract this value to perform custom server verification.
		// json is a JSON formatted string extracted from the purchasedProduct.receipt.Payload.
		payloadData = JsonConvert.DeserializeObject<AndroidPayloadData>(payload,
			new JsonSerializerSettings
			{
			    MissingMemberHandling = MissingMemberHandling.Ignore
			});

		// The json field is itself a JSON string, so it is parsed a second time to reach productId
		// and purchaseToken.
		_inappPurchaseData = JsonConvert.DeserializeObject<INAPP_PURCHASE_DATA>(payloadData.json,
			new JsonSerializerSettings
			{
			    MissingMemberHandling = MissingMemberHandling.Ignore
			});

		UINotification.Add("Test: json = " + payloadData.json, Color.green);
		UINotification.Add("Test: token = " + _inappPurchaseData.purchaseToken, Color.green);
	}

	public override void Verify()
	{
		// Set must have run first; otherwise _inappPurchaseData is null and this throws.
		CurrencyManager.VerifyInApp(_inappPurchaseData.productId, _inappPurchaseData.purchaseToken);
	}
}
