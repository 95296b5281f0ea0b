/*
 * Drives PaymentKit on the Android player and checks what reaches the Recorder. Product details
 * keep the order of the known ids requested. A purchase is canceled unless the store is paying. An
 * unfinished purchase stays owned and is returned by ResumePayment. Messages sent by name to the
 * PaymentKit GameObject reach the listener.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace brameren.Payment.Tests
{
public class PaymentTests
{
    [Fact]
    public void
    ProductDetailsDecodeTheKnownProductsInOrderAndNameUnknownIds()
    {
        var game = Player.Start(RuntimePlatform.Android);
        PaymentKit.InitAndroid("somekey");

        // Only this first request is logged; products are numbered by position as id_0, id_1 and
        // so on, with unknown ids dropped.
        string log = Player.Log(() => PaymentKit.RequestProductDetails(new[] { "coin_500", "nope", "coin_100" }));
        // A request with only unknown ids delivers no product details, so Last still returns the
        // first request's products, and the last call names both unknown ids.
        PaymentKit.RequestProductDetails(new[] { "nope", "none" });

        var products = (ProductContainer)game.Last("OnUpdateProductDetails");
        Assert.Equal(new[] { "coin_500", "coin_100" }, products.Contents.Select(p => p.id));
        var p = products[1];
        Assert.Equal(("coin_100", "100 Coins", "A bag of 100 coins", "120 JPY", "JPY", 120.0),
                     (p.id, p.localizedTitle, p.localizedDescription, p.localizedPrice, p.currency, p.price));
        Assert.Contains("[INFO] paymentkit.payment.csharp.onupdateproductdetails id_0=coin_500", log);
        Assert.Contains("localized_price_1=120 JPY currency_1=JPY price_1=120", log);
        Assert.Equal("unknown product ids: nope none", game.Calls.Last().value);
    }

    [Fact]
    public void
    PurchaseIsCanceledUnpaidAndOwnedUntilItIsFinished()
    {
        var game = Player.Start(RuntimePlatform.Android);
        PaymentKit.InitAndroid("somekey");

        PaymentKit.StartPayment("nope");
        PaymentKit.StartPayment("coin_100");
        // Skip(1) passes over the setup callback: an unknown id fails the inventory query, and a
        // known id is canceled while the store is not paying.
        Assert.Equal(new[] { "OnQueryInventoryFailed", "OnPurchaseCanceled" }, game.Calls.Skip(1).Select(c => c.name));

        Player.Paying(() => PaymentKit.StartPayment("coin_100"));
        var purchase = ((PurchaseContainer)game.Last("OnPurchaseSucceeded"))[0];
        Assert.Equal("coin_100", purchase.productId);
        Assert.Contains("\"orderId\":\"" + purchase.orderId + "\"", purchase.data);

        Player.Paying(() => PaymentKit.StartPayment("coin_100"));
        // Buying a product that is still owned reports its product id as the last callback.
        Assert.Equal("coin_100", game.Calls.Last().value);
        PaymentKit.ResumePayment();
        Assert.Contains(((PurchaseContainer)game.Calls.Last().value).Contents, p => p.orderId == purchase.orderId);

        PaymentKit.FinishPaymentTransaction(purchase.orderId);
        PaymentKit.FinishPaymentTransaction(purchase.orderId);
        // The first finish reports true and the second reports false, because the order is no
        // longer held.
        Assert.Equal(new object[] { true, false }, game.Calls.TakeLast(2).Select(c => c.value));
    }

    [Fact]
    public void
    DeferredAndCreditLimitDeliveredBySendMessageReachTheListener()
    {
        var game = Player.Start(RuntimePlatform.Android);

        // No setup is needed here: SendMessage calls the prefixed observer method directly, and
        // the listener receives the call under the unprefixed name.
        GameObject.Find("PaymentKit").SendMessage("__PaymentKit__OnPurchaseDeferred", "coin_100");
        GameObject.Find("PaymentKit").SendMessage("__PaymentKit__OnPurchaseCreditLimit", "carrier limit");

        Assert.Equal(new (string, object)[] { ("OnPurchaseDeferred", "coin_100"), ("OnPurchaseCreditLimit", "carrier limit") },
                     game.Calls);
    }
}
}
