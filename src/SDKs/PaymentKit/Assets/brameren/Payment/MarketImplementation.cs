/*
 * Android factory pair where CreatePayment builds the PaymentAndroid that CreateGacctClient
 * expects; CreateGacctClient casts its argument and throws InvalidCastException for any other
 * payment type.
 */
namespace brameren.Payment
{
public abstract class AbstractMarket
{
    /// PaymentKit モジュールのインスタンスを生成する。
    public abstract AbstractPayment CreatePayment();

    /// GACCT モジュールのインスタンスを生成する。
    public abstract brameren.gacct.AbstractGacctClient CreateGacctClient(AbstractPayment payment);
}

public class MarketImplementation : AbstractMarket
{
    public override AbstractPayment CreatePayment()
    {
        return new PaymentAndroid();
    }

    public override brameren.gacct.AbstractGacctClient CreateGacctClient(AbstractPayment payment)
    {
        return new brameren.gacct.GacctAndroidClient((PaymentAndroid)payment);
    }
}
}
