/*
 * Static entry point for game code. Each call first asks PaymentObserver.checkState whether a
 * backend exists, and for the init calls also whether the platform matches, then forwards to that
 * backend. A failed check only logs an error and returns, so calls made before the observer's
 * Awake, or on other platforms, are dropped silently. Outcomes are reported to EventListener, not
 * returned.
 */
using UnityEngine;

namespace brameren.Payment
{
/// 課金ライブラリ
public static class PaymentKit
{
    //========================
    //	Properties
    //========================

    /// ライブラリイベントリスナ
    public static IPaymentListener EventListener {
        // Every PaymentObserver callback reads this without a null check, so it must be set before
        // any native result arrives or the callback throws NullReferenceException.
        get;
        set;
    }

    //========================
    //	Methods
    //========================

    /// ライブラリの初期化
    public static void
    InitIOS()
    {
        // The cast matches the PaymentIOS object that Awake creates whenever this platform check
        // passes.
        if (PaymentObserver.checkState(RuntimePlatform.IPhonePlayer)) {
            ((PaymentIOS)PaymentObserver.payment).Init();
        }
    }

    /// 商品情報の取得
    /// 
    /// Success: OnUpdateProductDetails
    ///
    /// Failed: OnQueryInventoryFailed
    ///         OnSetupFailed
    ///
    /// [arg:productIds] 
    ///     取得したい商品のIDリスト
    public static void
    RequestProductDetails(string[] productIds) {
        if (PaymentObserver.checkState()) {
            PaymentObserver.payment.RequestProductDetails(productIds);
        }
    }

    public static void
    ResumePayment() {
        if (PaymentObserver.checkState()) {
            PaymentObserver.payment.ResumePayment();
        }
    }

    /// 商品購入
    /// Success: OnPurchaseSucceeded
    ///
    /// Failed: OnQueryInventoryFailed
    ///         OnPurchaseFailed
    ///         OnPurchaseAlreadyOwned
    ///
    /// [arg:productId]
    ///     購入する商品のID、
    ///     ライブラリの初期処理の保存したマーケットの商品IDリスト内にある ID を指定してください。
    public static void
    StartPayment(string productId) {
        if (PaymentObserver.checkState()) {
            PaymentObserver.payment.StartPayment(productId);
        }
    }

    /// トランザクションの完了処理
    ///
    /// [arg:orderId]
    ///     完了させる注文ID
    public static void
    FinishPaymentTransaction(string orderId) {
        if (PaymentObserver.checkState()) {
            PaymentObserver.payment.FinishedPaymentTransaction(orderId);
        }
    }

    /// ライブラリの初期化
    /// [args:publicKey] Android版
    public static void
    InitAndroid(string publicKey) {
        // Same pairing as on iOS: passing the Android platform check means Awake stored a
        // PaymentAndroid.
        if (PaymentObserver.checkState(RuntimePlatform.Android)) {
            ((PaymentAndroid)PaymentObserver.payment).Init(publicKey);
        }
    }

    /// ライブラリの初期化
    /// [args:resourceId] Android版
    public static void
    InitAndroidWithResourceId(string resourceId) {
        if (PaymentObserver.checkState(RuntimePlatform.Android)) {
            ((PaymentAndroid)PaymentObserver.payment).InitWithResourceId(resourceId);
        }
    }

    public static void initAndroidAu() {}
    public static void RequestProductDetailsAu(string url, string token, string[] productIds) {}
}
}
