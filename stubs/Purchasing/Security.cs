// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and its obfuscated store
// keys: only receipts the stand-in store issued pass; no key is written or decoded.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID)
        {
            this.productID = productID;
            this.transactionID = transactionID;
        }

        public string productID { get; private set; }

        public string transactionID { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and the bundle id are ignored, and no signature is checked.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            // Passes only a receipt string identical to one that BillingHost issued, and returns
            // that sale's product and transaction ids.
            BillingHost.Sale sale = BillingHost.Sales.Find(s => s.Receipt == unityIAPReceipt);
            if (sale == null)
            {
                throw new IAPSecurityException("Receipt not issued by this store");
            }
            return new IPurchaseReceipt[] { new GooglePlayReceipt(sale.ProductId, sale.TransactionID) };
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
