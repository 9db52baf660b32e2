// Stand-in for the Plugin.InAppBilling package, which NuGet does not serve here. It plays the
// phone's store as a billing service is played here: it connects and lists the products of the
// small catalogue below, but holds no purchases, so every user is unpaid, and a purchase comes
// back null (not bought).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Pending }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CurrencyCode { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }
}

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        static readonly InAppBillingProduct[] catalogue =
        {
            new InAppBillingProduct { ProductId = "01", Name = "Abbonamento mensile", Description = "Classifiche, intermedi, ritirati e mappe per un mese", CurrencyCode = "EUR", LocalizedPrice = "2,99" },
            new InAppBillingProduct { ProductId = "02", Name = "Abbonamento annuale", Description = "Classifiche, intermedi, ritirati e mappe per un anno", CurrencyCode = "EUR", LocalizedPrice = "19,99" }
        };

        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(catalogue.Where(p => productIds.Contains(p.ProductId)));
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, object verifyPurchase = null)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }
    }
}
