/*
 * Static GACCT facade in which each call logs its arguments through SendLogKit and then forwards
 * to PaymentObserver.gacct. Results come back through the observer's GACCT callbacks to Listener.
 * gacct is set only by the observer's Awake on iPhone or Android, so calls made earlier or
 * elsewhere throw NullReferenceException.
 */
using brameren.Payment;
using brameren.SendLog;

namespace brameren.gacct
{
public static class Client
{
	/// <summary>
	/// Must be assigned before a GACCT callback arrives, because the observer dereferences it
	/// without a check.
	/// </summary>
	public static IGacctListener Listener {
		get;
		set;
	}

	public static void
	SetUserAgent(string userAgent) {
        SendLogKit.PostLog("user_agent", userAgent, "paymentkit.gacct.csharp.SetUserAgent", LOGLEVEL.INFO);
		PaymentObserver.gacct.SetUserAgent(userAgent);
	}

	/// <summary>
	/// day defaults to 1, so a caller passing only a year and month sends the first of that month.
	/// </summary>
	public static void
	SendAge(string url, string token, int year, int month, int day = 1)
	{
        var data = new LogData();
        data["url"]   = url;
        // The token itself is never logged: null or empty logs as empty text, and anything else
        // logs as eight asterisks.
        data["token"] = string.IsNullOrEmpty(token) ? string.Empty : "********";
        data["year"]  = year.ToString();
        data["month"] = month.ToString();
        data["day"]   = day.ToString();
        SendLogKit.PostLog(data, "paymentkit.gacct.csharp.SendAge", LOGLEVEL.INFO);

		PaymentObserver.gacct.SendAge(url, token, year, month, day);
	}

	public static void
	SendChargeLimit(string url, string token, string currency, double[] prices) {
        var data = new LogData();
        data["url"] = url;
        data["token"] = string.IsNullOrEmpty(token) ? string.Empty : "********";
        data["currency"] = currency;
        for (int i = 0;
             i < prices.Length;
             ++i) {
            // Each price gets its own key, so prices {1.99, 4.99} log as price_0 and price_1; a
            // null array throws before anything is logged or sent.
            data["price_" + i] = prices[i].ToString();
        }
        SendLogKit.PostLog(data, "paymentkit.gacct.csharp.SendChargeLimit", LOGLEVEL.INFO);

		PaymentObserver.gacct.SendChargeLimit(url, token, currency, prices);
	}

	public static void
	SendVerify(string url, 
			   string token, 
			   PurchaseContainer purchase, 
			   Product[]         products) {
        var data = new LogData();
        data["url"] = url;
        data["token"] = string.IsNullOrEmpty(token) ? string.Empty : "********";
        for (int i = 0;
             i < purchase.Length;
             ++i) {
            var content = purchase[i];
            // Purchase and product keys use different prefixes, so both loops can index from 0
            // without overwriting each other.
            data["order_id_" + i] = content.orderId == null ? string.Empty : content.orderId;
            data["product_id_" + i] = content.productId == null ? string.Empty : content.productId;
            data["data_" + i] = content.data == null ? string.Empty : content.data;
            data["android_signature_" + i] = content.androidSignature == null ? string.Empty : content.androidSignature;
        }
        for (int i = 0;
             i < products.Length;
             ++i) {
            var product = products[i];
            data["id_" + i] = product.id;
            data["localized_title_" + i] = product.localizedTitle;
            data["localized_description_" + i] = product.localizedDescription;
            data["localized_price_" + i] = product.localizedPrice;
            data["currency_" + i] = product.currency;
            data["price_" + i] = product.price.ToString();
        }
        SendLogKit.PostLog(data, "paymentkit.gacct.csharp.SendVerify", LOGLEVEL.INFO);

		PaymentObserver.gacct.SendVerify(url, token, purchase, products);
	}
}
}
