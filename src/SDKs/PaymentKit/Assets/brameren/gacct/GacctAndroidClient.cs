/*
 * Android GACCT backend that forwards each request to a function exported by UnityPaymentKit, the
 * same native plugin PaymentAndroid binds. Array lengths are passed beside the arrays because
 * marshalled arrays carry no count.
 */
using System.Runtime.InteropServices;
using brameren.Payment;

namespace brameren.gacct
{
/// <seealso cref="brameren.gacct.Client" />
public class GacctAndroidClient : AbstractGacctClient
{
    const string LIBNAME = "UnityPaymentKit";

    private PaymentAndroid payment;

    public GacctAndroidClient(PaymentAndroid payment)
    {
        this.payment = payment;
    }

    public override void
    SetUserAgent(string userAgent) {
        GACCT_setUserAgent(userAgent);
    }

    /// 年齢認証
    public override void
    SendAge(string url, string token, int year, int month, int day) {
        GACCT_sendAge(url, token, year, month, day);
    }

    /// 課金情報
    public override void
    SendChargeLimit(string url, string token,
                    string currency, double[] prices)
    {
        // A null prices array throws NullReferenceException here, before the native call.
        GACCT_sendChargeLimit(url, token, currency,
                              prices, prices.Length);
    }

    /// 課金情報1
    public override void
    SendVerify(string url,
           string token, PurchaseContainer purchase, Product[] products)
    {
        // The metadata is wrapped in a one-element array to match the native MetaPurchase
        // parameter. The container's own native block was freed when it was built, so its strings
        // are marshalled anew from the managed copies for this call.
        GACCT_sendVerify(url, token,
                         new [] { purchase.Meta }, purchase.Contents, purchase.Contents.Length,
                         products, products.Length);
    }

    [DllImport(LIBNAME)]
    static extern void
    GACCT_setUserAgent(string userAgent);

    [DllImport(LIBNAME)]
    static extern void
    GACCT_sendAge(string url, string token,
                  int year, int month, int day);

    [DllImport(LIBNAME)]
    static extern void
    GACCT_sendChargeLimit(string url, string token,
                          string currency,
                          double[] prices, int count);

    [DllImport(LIBNAME)]
    static extern void
    GACCT_sendVerify(string url,
                     string token,
                     MetaPurchase[] meta,
                     Purchase[] purchases, int purchaseCount,
                     Product[] products, int productCount);
}
}
