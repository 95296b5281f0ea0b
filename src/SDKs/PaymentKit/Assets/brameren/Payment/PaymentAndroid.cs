/*
 * Android payment backend in which each method forwards straight to an exported function of the
 * UnityPaymentKit native plugin. Every native function returns void, so outcomes arrive later as
 * the string callbacks handled by PaymentObserver.
 */
using System.Runtime.InteropServices;
using brameren.gacct;

namespace brameren.Payment
{
public class PaymentAndroid : AbstractPayment
{
    const string LIBNAME = "UnityPaymentKit";

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_initAndroid(string publicKey);

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_initAndroidWithResourceId(string resourceId);

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_setEventListenerName(string name);

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_requestProductDetails(string[] productIds, int length);

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_startPayment(string productId);

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_resumePayment();

    [DllImport(LIBNAME)]
    static extern void
    PaymentKit_finishedPaymentTransaction(string orderId);

    /// <summary>
    /// One of the two Android initialisers, reached from PaymentKit.InitAndroid; InitWithResourceId
    /// is the alternative that takes a resource id instead of a key.
    /// </summary>
    public void Init(string publicKey)
    {
        PaymentKit_initAndroid(publicKey);
    }

    public void InitWithResourceId(string resourceId)
    {
        PaymentKit_initAndroidWithResourceId(resourceId);
    }

    public override void
    SetEventListenerName(string name) {
        PaymentKit_setEventListenerName(name);
    }

    public override void
    RequestProductDetails(string[] productIds) {
        // A string[] marshals as a bare pointer array, so the count travels separately; a null
        // array throws NullReferenceException here, before native code is reached.
        PaymentKit_requestProductDetails(productIds, productIds.Length);
    }

    public override void
    StartPayment(string productId) {
        PaymentKit_startPayment(productId);
    }

    public override void
    ResumePayment() {
        PaymentKit_resumePayment();
    }

    public override void
    FinishedPaymentTransaction(string orderId) {
        PaymentKit_finishedPaymentTransaction(orderId);
    }
}
}
