/*
 * Platform-neutral interface for the GACCT requests; Client logs each request and forwards it to
 * the instance that PaymentObserver created.
 */
using brameren.Payment;

namespace brameren.gacct
{
public abstract class AbstractGacctClient
{
    public abstract void SetUserAgent(string userAgent);
    public abstract void SendAge(string url, string token, int year, int month, int day);
    public abstract void SendChargeLimit(string url, string token, string currency, double[] prices);
    public abstract void SendVerify(string url, string token, PurchaseContainer purchase, Product[] products);
}
}
