/*
 * Declares the platform-neutral payment operations that the iOS and Android classes forward to
 * native PaymentKit functions.
 */
namespace brameren.Payment
{
public abstract class AbstractPayment
{
    public abstract void SetEventListenerName(string name);
    public abstract void RequestProductDetails(string[] productIds);
    public abstract void StartPayment(string productId);
    public abstract void ResumePayment();
    public abstract void FinishedPaymentTransaction(string orderId);
}
}
