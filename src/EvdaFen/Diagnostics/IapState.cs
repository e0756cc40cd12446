/*
 * Outcome of an in-app purchase, logged as an iap event's state.
 */
namespace EvdaFen.Diagnostics
{
	public enum IapState
	{
		IapSuccess,
		IapFail,
	}
}
