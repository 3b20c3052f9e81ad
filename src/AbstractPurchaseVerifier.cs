/*
 * Defines a purchase verifier contract and a base class whose Set parses a purchase event's
 * receipt JSON into a PurchaseReceipt and keeps its store-specific Payload string for subclasses,
 * so Set must run before a subclass's Verify.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

public interface IPurchaseVerifier
{
	PurchaseReceipt purchaseReceipt { get; set;}
	string payload { get; set;}

	void Set(PurchaseEventArgs args);

	void Verify();
}


public abstract class AbstractPurchaseVerifier : IPurchaseVerifier
{
	private string _payloadStr = string.Empty;

	public virtual PurchaseReceipt purchaseReceipt { get; set;}
	public virtual string payload {get; set;}

	public virtual void Set(PurchaseEventArgs args)
	{
		purchaseReceipt = JsonConvert.DeserializeObject<PurchaseReceipt>(args.purchasedProduct.receipt);
		// purchaseReceipt is dereferenced here, so a receipt that deserializes to null makes this
		// line throw.
		payload 		= purchaseReceipt.Payload;
	}

	public abstract void Verify();
};
