namespace brameren.Payment
{
/// <summary>
/// Callbacks routed by PaymentObserver from native messages. They are invoked through
/// PaymentKit.EventListener, which must be set before the first native callback, or the call throws
/// NullReferenceException. Containers passed in hold managed copies, and their native memory is
/// already freed.
/// </summary>
public interface IPaymentListener
{
    /// <summary>
    /// 課金ライブラリ初期化処理終了
    /// </summary>
    /// <param name="message">補足メッセージ</param>
    void
    OnSetupSucceeded(string message);

    /// <summary>
    /// 課金ライブラリ初期化処理エラー
    /// </summary>
    /// <param name="message">補足メッセージ</param>
    void
    OnSetupFailed(string message);

    /// <summary>
    /// 課金ライブラリ商品情報取得失敗( on RequestProductDetails )
    /// </summary>
    /// <param name="message">エラーメッセージ</param>
    void
    OnQueryInventoryFailed(string message);

    /// <summary>
    /// マーケット (iTunes Connect/Android Market) からの商品情報の取得完了
    /// 
    /// 商品の情報は、ライブラリのリクエスト主(usually Unity)が保持しています。
    /// </summary>
    /// <param name="products">商品情報のリスト</param>
    void
    OnUpdateProductDetails(ProductContainer products);

    
    /// <summary>
    /// 課金ライブラリの購入処理エラー
    /// </summary>
    /// <param name="message">エラーメッセージ</param>
    void
    OnPurchaseFailed(string message);
 
    /// <summary>
    /// 課金の購入をキャンセル
    /// </summary>
    /// <param name="message">キャンセルメッセージ</param>
    void
    OnPurchaseCanceled(string message);

    /// <summary>
    /// 商品をすでに購入している。
    /// </summary>
    /// <param name="message">エラーメッセージ</param>
    void
    OnPurchaseAlreadyOwned(string message);

    /// <summary>
    /// 課金の支払い処理が成功(ロック解除)
    /// </summary>
    /// <param name="purchase">購入情報</param>
    void
    OnPurchaseSucceeded(PurchaseContainer purchase);

    /// <summary>
    /// 不正処理が疑われトランザクションの保留
    /// </summary>
    /// <param name="productId">保留になった商品ID (not transction id)</param>
    void
    OnPurchaseDeferred(string productId);

    /// <summary>
    /// 課金の支払い方法による処理完了(キャリア課金完了の返事)
    /// </summary>
    /// <param name="isSuccess">キャリア課金が完了したかどうか</param>
    void
    OnPurchaseFinished(bool isSuccess);

    /// <summary>
    /// ユーザのキャリア契約に依るグロス限度額オーバー
    /// </summary>
    /// <param name="message">電文など</param>
    void
    OnPurchaseCreditLimit(string message);
}
}
