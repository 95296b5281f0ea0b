/*
 * Provides the test player and records callbacks. Start makes a new Recorder the listener of both
 * PaymentKit and the gacct Client. Paying switches the store to paying for the length of one
 * action. Log captures everything written to the console during one action. Recorder keeps each
 * callback's name and argument in arrival order for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;
using brameren.gacct;

// PaymentObserver, the game's listeners and the plugin keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace brameren.Payment.Tests
{
/// Unity's part in the tests, and the store stand-in's one switch that only tests use.
public static class Player
{
    /// <summary>
    /// A nonzero value makes purchases succeed; zero makes them end as canceled.
    /// </summary>
    [DllImport("UnityPaymentKit")]
    static extern void
    PaymentKit_stubSetPaid(int pays);

    /// Sets the player's platform and creates a GameObject holding a PaymentObserver, as Unity does.
    public static Recorder
    Start(RuntimePlatform platform)
    {
        var game = new Recorder();
        Application.platform = platform;
        new GameObject("PaymentKit").AddComponent<PaymentObserver>();
        // Replacing both listeners drops the previous test's Recorder, so only calls made from
        // here on are recorded in game.
        PaymentKit.EventListener = game;
        Client.Listener = game;
        return game;
    }

    /// Runs action with the store paying.
    public static void
    Paying(Action action)
    {
        // Paying is switched off in finally, so an action that throws cannot leave later purchases
        // paid.
        PaymentKit_stubSetPaid(1);
        try {
            action();
        } finally {
            PaymentKit_stubSetPaid(0);
        }
    }

    /// What action writes to Unity's log.
    public static string
    Log(Action action)
    {
        var log = new StringWriter();
        // Both streams are redirected because Debug.Log writes to standard output and
        // Debug.LogError writes to standard error.
        TextWriter output = Console.Out, error = Console.Error;
        Console.SetOut(log);
        Console.SetError(log);
        try {
            action();
        } finally {
            // Restored in finally so that a throw does not leave the console captured for later
            // tests.
            Console.SetOut(output);
            Console.SetError(error);
        }
        return log.ToString();
    }
}

/// The game's listener: records every callback with its argument, in order.
public class Recorder : IPaymentListener, IGacctListener
{
    /// <summary>
    /// Entries keep arrival order; value holds the callback's single argument, boxed when it is a
    /// bool.
    /// </summary>
    public readonly List<(string name, object value)> Calls = new List<(string name, object value)>();

    /// <summary>
    /// Returns the argument of the most recent call with this name; throws
    /// InvalidOperationException if there is none.
    /// </summary>
    public object
    Last(string name) { return Calls.Last(c => c.name == name).value; }

    public void
    OnSetupSucceeded(string message) { Calls.Add((nameof(OnSetupSucceeded), message)); }

    public void
    OnSetupFailed(string message) { Calls.Add((nameof(OnSetupFailed), message)); }

    public void
    OnQueryInventoryFailed(string message) { Calls.Add((nameof(OnQueryInventoryFailed), message)); }

    public void
    OnUpdateProductDetails(ProductContainer products) { Calls.Add((nameof(OnUpdateProductDetails), products)); }

    public void
    OnPurchaseFailed(string message) { Calls.Add((nameof(OnPurchaseFailed), message)); }

    public void
    OnPurchaseCanceled(string message) { Calls.Add((nameof(OnPurchaseCanceled), message)); }

    public void
    OnPurchaseAlreadyOwned(string message) { Calls.Add((nameof(OnPurchaseAlreadyOwned), message)); }

    public void
    OnPurchaseSucceeded(PurchaseContainer purchase) { Calls.Add((nameof(OnPurchaseSucceeded), purchase)); }

    public void
    OnPurchaseDeferred(string productId) { Calls.Add((nameof(OnPurchaseDeferred), productId)); }

    public void
    OnPurchaseFinished(bool isSuccess) { Calls.Add((nameof(OnPurchaseFinished), isSuccess)); }

    public void
    OnPurchaseCreditLimit(string message) { Calls.Add((nameof(OnPurchaseCreditLimit), message)); }

    public void
    OnAgeResponse(AgeResponse response) { Calls.Add((nameof(OnAgeResponse), response)); }

    public void
    OnChargeLimitResponse(ChargeLimitResponse response) { Calls.Add((nameof(OnChargeLimitResponse), response)); }

    public void
    OnVerifyResponse(VerifyResponse response) { Calls.Add((nameof(OnVerifyResponse), response)); }
}
}
