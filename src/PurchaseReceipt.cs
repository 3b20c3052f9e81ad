/// <summary>
/// Matches the JSON fields of a Unity IAP unified receipt; Json.NET fills them by name.
/// </summary>
public class PurchaseReceipt
{
	// The store where the app was purchased. Set to either GooglePlay or AppleAppStore
	public string Store;

	// A unique transaction id. Set to the value of purchase.orderId in Google Receipts and SKPaymentTransaction.transactionIdentifier in iOS 7+ and the value of SKPaymentTransaction.originalTransaction.transactionIdentifier in iOS 6.
	public string TransactionID;

	// The payload of the purchase, in a store specific format. Extract this value to perform custom server verification.
	public string Payload;
}
