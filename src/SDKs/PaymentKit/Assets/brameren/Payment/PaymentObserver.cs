/*
 * MonoBehaviour that picks the platform backend when it wakes and then receives every native
 * result. Awake stores the payment object and GACCT client in static properties that PaymentKit
 * and Client share, and registers this GameObject's name with native code. Results arrive as
 * single-string calls to the protected methods below. Structured results carry a hex pointer,
 * which is turned into a container (freeing the native memory), logged and passed to the listener.
 */
using UnityEngine;
using System;
using brameren.gacct;
using brameren.SendLog;

namespace brameren.Payment
{
public class PaymentObserver : MonoBehaviour
{
	public static AbstractPayment payment {
		get;
		private set;
	}
    
    public static AbstractGacctClient gacct {
        get;
        private set;
    }

	void
	Awake            () {
		// Platforms other than iPhone and Android leave payment and gacct null, so every later
		// checkState fails and Client calls throw NullReferenceException.
		switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer: 
				var ios = new PaymentIOS();
				payment = ios;
                gacct   = new GacctIOSClient(ios);
				break;
			case RuntimePlatform.Android:
				var market      = new MarketImplementation();
				payment         = market.CreatePayment();

                gacct = market.CreateGacctClient(payment);
				break;
		}
		// Names the GameObject whose methods receive the string callbacks; this is skipped on
		// unsupported platforms, where payment stays null.
		if (payment != null) {
			payment.SetEventListenerName(gameObject.name);
		}
	}	

	/// <summary>
	/// A null platform checks only that a backend exists. Passing a platform also requires the
	/// running one to match; for example, checkState(RuntimePlatform.Android) on an iPhone logs the
	/// expected platform and returns false.
	/// </summary>
	public static bool
	checkState       (RuntimePlatform? platform = null) {
		if (payment == null) {
			Debug.LogError("PaymentKit: Still not be set up");
			return false;
		}

		if (platform != null && Application.platform != platform) {
			Debug.LogError("PaymentKit: Invalid Runtime Player (Expect " + 
                    platform + ")");
			return false;
		}

		return true;
	}

	public static IntPtr
	getIntPtr        (string ptr) {
		// Parses the callback text as base 16, so "1A2B" yields address 0x1A2B; text that is not
		// hex throws FormatException before any native memory is touched.
		return new System.IntPtr(System.Convert.ToInt64(ptr, 16));
	}














	//========================
	//	PaymentKit Callbacks
	//========================
	protected void
	__PaymentKit__OnSetupSucceeded(string message)
	{
		PaymentKit.EventListener.OnSetupSucceeded(message);
	}

	protected void
	__PaymentKit__OnSetupFailed(string message)
	{
		PaymentKit.EventListener.OnSetupFailed(message);
	}
	
	protected void
	__PaymentKit__OnQueryInventoryFailed(string message)
	{
		PaymentKit.EventListener.OnQueryInventoryFailed(message);
	}
	
	protected void
	__PaymentKit__OnUpdateProductDetails(string message)
	{
		// Building the container frees the native block, so the same message must not be parsed a
		// second time.
		var container = new ProductContainer(getIntPtr(message));

        var data = new LogData();
        for (int i = 0;
             i < container.Length;
             ++i) {
            var product = container[i];
            // Each key carries the record index, giving id_0, id_1 and so on for a two-product
            // result.
            data["id_"                  + i] = product.id;
            data["localized_title_"     + i] = product.localizedTitle;
            data["localized_description_" + i] = product.localizedDescription;
            data["localized_price_"     + i] = product.localizedPrice;
            data["currency_"            + i] = product.currency;
            // The price is logged through double.ToString, so its format follows the current
            // culture.
            data["price_"               + i] = product.price.ToString();
        }
        SendLogKit.PostLog(data, "paymentkit.payment.csharp.onupdateproductdetails", LOGLEVEL.INFO);

		PaymentKit.EventListener.OnUpdateProductDetails(container);
	}
	
	protected void
	__PaymentKit__OnPurchaseFailed(string message)
	{
		PaymentKit.EventListener.OnPurchaseFailed(message);
	}
	
	protected void
	__PaymentKit__OnPurchaseCanceled(string message)
	{
		PaymentKit.EventListener.OnPurchaseCanceled(message);
	}

	protected void
	__PaymentKit__OnPurchaseAlreadyOwned(string message)
	{
		PaymentKit.EventListener.OnPurchaseAlreadyOwned(message);
	}

    protected void
    __PaymentKit__OnPurchaseDeferred(string productId)
    {
        PaymentKit.EventListener.OnPurchaseDeferred(productId);
    }

    protected void
    __PaymentKit__OnPurchaseFinished(string isSuccess)
    {
        // Only the exact lowercase text "success" counts as true; any other text, including
        // "Success", reports failure.
        PaymentKit.EventListener.OnPurchaseFinished(isSuccess == "success");
    }
	
	protected void
	__PaymentKit__OnPurchaseSucceeded(string message)
	{
		var container = new PurchaseContainer(getIntPtr(message));

        var data     = new LogData();
        for (int i = 0; i < container.Length; ++i) {
            var purchase = container[i];
            // Null strings are logged as empty text here, whereas the product log stores its
            // fields as they are.
            data["order_id_"            + i] = purchase.orderId == null  ? string.Empty : purchase.orderId;
            data["product_id_"          + i] = purchase.productId == null ? string.Empty : purchase.productId;
            data["data_"                + i] = purchase.data == null ? string.Empty : purchase.data;
            data["android_signature_"   + i] = purchase.androidSignature == null ? string.Empty : purchase.androidSignature;
        }   
        SendLogKit.PostLog(data, "paymentkit.payment.csharp.onpurchasesucceeded", LOGLEVEL.INFO);

		PaymentKit.EventListener.OnPurchaseSucceeded(container);
	}

	protected void
	__PaymentKit__OnPurchaseCreditLimit(string message)
	{
		PaymentKit.EventListener.OnPurchaseCreditLimit(message);
	}






	//========================
	//	GACCT Callbacks
	//========================

	protected virtual void
	__GACCT__OnAgeResponse(string message)
	{
		// GACCT results go to Client.Listener, which is separate from PaymentKit.EventListener and
		// also must be set beforehand.
		var response = new AgeResponse(getIntPtr(message));
		Client.Listener.OnAgeResponse(response);
	}

	protected virtual void
	__GACCT__OnChargeLimitResponse(string message)
	{
		var response = new ChargeLimitResponse(getIntPtr(message));
		Client.Listener.OnChargeLimitResponse(response);
	}

	protected virtual void
	__GACCT__OnVerifyResponse(string message)
	{
		var response = new VerifyResponse(getIntPtr(message));
		Client.Listener.OnVerifyResponse(response);
	}
}
}
