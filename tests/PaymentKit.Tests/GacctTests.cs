/*
 * Checks the gacct client's replies as they reach the game's listener. Each test starts the
 * Android player with a key, sets a user agent, calls a Client method and reads the latest
 * response of that kind from the Recorder. The cases cover birthday checks with the token masked
 * in the log, a charge limit that needs a registered age, a verified purchase counted only once,
 * and the user-agent and token checks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using brameren.gacct;

namespace brameren.Payment.Tests
{
public class GacctTests
{
    const string Url = "https://gacct.invalid/api";

    /// <summary>
    /// Every request here needs a non-empty user agent. The returned Recorder receives both payment
    /// and gacct callbacks.
    /// </summary>
    static Recorder
    Start()
    {
        var game = Player.Start(RuntimePlatform.Android);
        PaymentKit.InitAndroid("somekey");
        Client.SetUserAgent("PaymentKitTests/1.0");
        return game;
    }

    /// <summary>
    /// Flattens an error into one tuple, so a single Assert.Equal compares the flag, status code
    /// and reasons together.
    /// </summary>
    static (bool, int, string)
    Status(GACCTError error)
    {
        return (error.isError, error.statusCode, error.reasons);
    }

    static void
    SendAgeOf(string token, int years)
    {
        // Subtracting whole years from today gives a birthday exactly that many years ago, so the
        // server reports an age equal to years.
        var birthday = DateTime.Today.AddYears(-years);
        Client.SendAge(Url, token, birthday.Year, birthday.Month, birthday.Day);
    }

    [Fact]
    public void
    AgeRefusesADateThatDoesNotExistAndLogsTheTokenMasked()
    {
        var game = Start();

        Client.SendAge(Url, "age-token", 2010, 2, 30);
        Assert.Equal((true, 400, "invalid birthday"), Status(((AgeResponse)game.Last("OnAgeResponse")).Meta.error));

        // Captures console output only while this call runs, so the assertions below see this
        // request's log line alone.
        string log = Player.Log(() => Client.SendAge(Url, "age-token", 2010, 2, 28));
        Assert.Equal((false, 200, null), Status(((AgeResponse)game.Last("OnAgeResponse")).Meta.error));
        // The token appears as eight asterisks, while url and year appear in full.
        Assert.Contains("paymentkit.gacct.csharp.SendAge url=" + Url + " token=******** year=2010", log);
        Assert.DoesNotContain("age-token", log);
    }

    [Fact]
    public void
    ChargeLimitNeedsAnAgeAndHoldsAnUnder16ToItsLimit()
    {
        var game = Start();

        // Before any age is sent for this token, the limit check fails with 400.
        Client.SendChargeLimit(Url, "limit-token", "JPY", new[] { 100.0 });
        Assert.Equal((true, 400, "age not registered"), Status(((ChargeLimitResponse)game.Last("OnChargeLimitResponse")).Meta.error));

        SendAgeOf("limit-token", 15);
        // At age 15 a price of 5000 is within the limit and 5001 is not, so the limit is 5000.
        Client.SendChargeLimit(Url, "limit-token", "JPY", new[] { 5000.0, 5001.0 });
        var limits = (ChargeLimitResponse)game.Last("OnChargeLimitResponse");
        Assert.Equal(15, limits.Meta.age);
        Assert.Equal(new[] { (5000.0, true), (5001.0, false) }, limits.Contents.Select(l => (l.price, l.active)));
    }

    [Fact]
    public void
    VerifyCountsAPaidPurchaseOnceAndLowersTheChargeLimit()
    {
        var game = Start();
        SendAgeOf("verify-token", 15);
        PaymentKit.RequestProductDetails(new[] { "coin_500" });
        var products = ((ProductContainer)game.Last("OnUpdateProductDetails")).Contents;
        Player.Paying(() => PaymentKit.StartPayment("coin_500"));
        var purchase = (PurchaseContainer)game.Last("OnPurchaseSucceeded");

        Client.SendVerify(Url, "verify-token", purchase, products);
        var verify = (VerifyResponse)game.Last("OnVerifyResponse");
        Assert.Equal((purchase[0].orderId, "coin_500"), (verify[0].orderId, verify[0].productId));
        // The coin_500 purchase adds 480 paid coins; the total is also 480 because this token had
        // no coins before.
        Assert.Equal((480, 480), (verify.Meta.AdditionalPaidCoin, verify.Meta.CurrentPaidCoin));

        // Sending the same purchase again returns no entries and adds nothing, so the total stays
        // at 480.
        Client.SendVerify(Url, "verify-token", purchase, products);
        verify = (VerifyResponse)game.Last("OnVerifyResponse");
        Assert.Equal((0, 0, 480), (verify.Length, verify.Meta.AdditionalPaidCoin, verify.Meta.CurrentPaidCoin));

        // The limit of 5000 minus the 480 already counted leaves 4520, so 4520 is allowed and 4521
        // is not.
        Client.SendChargeLimit(Url, "verify-token", "JPY", new[] { 4520.0, 4521.0 });
        Assert.Equal(new[] { true, false }, ((ChargeLimitResponse)game.Last("OnChargeLimitResponse")).Contents.Select(l => l.active));
        // Finishing the transaction means coin_500 is no longer held as owned.
        PaymentKit.FinishPaymentTransaction(purchase[0].orderId);
    }

    [Fact]
    public void
    RequestsNeedAUserAgentAndAToken()
    {
        var game = Start();

        Client.SetUserAgent("");
        Client.SendAge(Url, "token", 2000, 1, 1);
        // An empty user agent fails with 400; the agent is then restored so the next request
        // reaches the token check.
        Assert.Equal((true, 400, "no user agent"), Status(((AgeResponse)game.Last("OnAgeResponse")).Meta.error));

        Client.SetUserAgent("PaymentKitTests/1.0");
        Client.SendChargeLimit(Url, "", "JPY", new[] { 100.0 });
        // An empty token fails with 401, unlike the 400 returned by the other checks.
        Assert.Equal((true, 401, "invalid token"), Status(((ChargeLimitResponse)game.Last("OnChargeLimitResponse")).Meta.error));
    }
}
}
