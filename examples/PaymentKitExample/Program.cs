/*
 * Runs the payment flow once from the command line. The first argument picks Android or iOS and
 * sets the player's platform to match. A PaymentObserver is put on a GameObject and
 * PrintingListener is made the listener before any PaymentKit call. Then setup, a details request
 * for every remaining argument and a purchase of the first of them run in that order, and each
 * outcome PaymentKit reports is written to the console by PrintingListener.
 */
using System;
using System.Linq;
using UnityEngine;
using brameren.Payment;

namespace PaymentKitExample
{
/// Unity's part and a game's calls:
///     android <public key> <product id>...
///     ios <product id>...
/// sets up PaymentKit, requests the details of the product ids and buys the first.
public static class Program
{
    public static void
    Main(string[] args)
    {
        // Any first argument other than exactly android selects the iOS path.
        bool android = args[0] == "android";
        Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.IPhonePlayer;
        // Plugin messages reach the observer by looking up a GameObject by name, so the observer
        // is created before any PaymentKit call.
        new GameObject("PaymentKit").AddComponent<PaymentObserver>();
        // Set before setup so that setup's own result is delivered to this listener.
        PaymentKit.EventListener = new PrintingListener();

        if (android) {
            PaymentKit.InitAndroid(args[1]);
        } else {
            PaymentKit.InitIOS();
        }
        // On Android the public key sits at index 1, so product ids start at index 2 there and at
        // index 1 on iOS; for example, android KEY coin_100 coin_500 yields coin_100 and coin_500.
        string[] productIds = args.Skip(android ? 2 : 1).ToArray();
        PaymentKit.RequestProductDetails(productIds);
        // Only the first id is bought; with no product ids given, productIds[0] throws
        // IndexOutOfRangeException.
        PaymentKit.StartPayment(productIds[0]);
    }
}

/// The game's listener: prints every callback with its data.
public class PrintingListener : IPaymentListener
{
    public void
    OnSetupSucceeded(string message) { Console.WriteLine("OnSetupSucceeded: " + message); }

    public void
    OnSetupFailed(string message) { Console.WriteLine("OnSetupFailed: " + message); }

    public void
    OnQueryInventoryFailed(string message) { Console.WriteLine("OnQueryInventoryFailed: " + message); }

    public void
    OnUpdateProductDetails(ProductContainer products)
    {
        Console.WriteLine("OnUpdateProductDetails:");
        // Prints one indented line per product, with its fields joined by " | " in this order: id,
        // title, description, localized price, currency, numeric price.
        foreach (var p in products.Contents) {
            Console.WriteLine("  " + string.Join(" | ", p.id, p.localizedTitle, p.localizedDescription,
                                                 p.localizedPrice, p.currency, p.price));
        }
    }

    public void
    OnPurchaseFailed(string message) { Console.WriteLine("OnPurchaseFailed: " + message); }

    public void
    OnPurchaseCanceled(string message) { Console.WriteLine("OnPurchaseCanceled: " + message); }

    public void
    OnPurchaseAlreadyOwned(string message) { Console.WriteLine("OnPurchaseAlreadyOwned: " + message); }

    public void
    OnPurchaseSucceeded(PurchaseContainer purchase)
    {
        Console.WriteLine("OnPurchaseSucceeded:");
        // Prints one line per purchase entry: order id, product id and raw data.
        foreach (var p in purchase.Contents) {
            Console.WriteLine("  " + string.Join(" | ", p.orderId, p.productId, p.data));
        }
    }

    public void
    OnPurchaseDeferred(string productId) { Console.WriteLine("OnPurchaseDeferred: " + productId); }

    public void
    OnPurchaseFinished(bool isSuccess) { Console.WriteLine("OnPurchaseFinished: " + isSuccess); }

    public void
    OnPurchaseCreditLimit(string message) { Console.WriteLine("OnPurchaseCreditLimit: " + message); }
}
}
