/*
 * Receives the three GACCT results that PaymentObserver's callbacks build from native pointers.
 */
namespace brameren.gacct
{
public interface IGacctListener
{
	void OnAgeResponse(AgeResponse response);
	void OnChargeLimitResponse(ChargeLimitResponse response);
	void OnVerifyResponse(VerifyResponse response);
}
}
