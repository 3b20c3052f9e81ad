// Stand-in of Unity IAP (UnityEngine.Purchasing): no store here, nothing is ever bought, so no purchase event or receipt is ever made.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product() { }
        public string receipt { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs() { }
        public Product purchasedProduct { get; internal set; }
    }
}
