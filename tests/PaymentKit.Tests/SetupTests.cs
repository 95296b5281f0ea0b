/*
 * Checks setup on each platform. Android accepts a key or a resource id and fails on an empty key.
 * iOS reaches the plugin through __Internal. Calling init for the other platform only logs an
 * error.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace brameren.Payment.Tests
{
public class SetupTests
{
    [Fact]
    public void
    AndroidSetupTakesAKeyOrResourceIdAndRefusesAnEmptyKey()
    {
        var game = Player.Start(RuntimePlatform.Android);

        PaymentKit.InitAndroid("somekey");
        PaymentKit.InitAndroidWithResourceId("billing_key");
        // After this failure, the details request reports OnSetupFailed and the payment reports
        // OnPurchaseFailed.
        PaymentKit.InitAndroid("");
        PaymentKit.RequestProductDetails(new[] { "coin_100" });
        PaymentKit.StartPayment("coin_100");

        Assert.Equal(new[] { "OnSetupSucceeded", "OnSetupSucceeded", "OnSetupFailed", "OnSetupFailed", "OnPurchaseFailed" },
                     game.Calls.Select(c => c.name));
    }

    [Fact]
    public void
    IOSSetupReachesThePluginThroughInternal()
    {
        var game = Player.Start(RuntimePlatform.IPhonePlayer);

        PaymentKit.InitIOS();

        Assert.Equal("OnSetupSucceeded", Assert.Single(game.Calls).name);
    }

    [Fact]
    public void
    InitForAnotherPlayerLogsAnErrorAndCallsNothing()
    {
        var game = Player.Start(RuntimePlatform.Android);

        string log = Player.Log(PaymentKit.InitIOS);

        Assert.Contains("PaymentKit: Invalid Runtime Player (Expect IPhonePlayer)", log);
        Assert.Empty(game.Calls);
    }
}
}
