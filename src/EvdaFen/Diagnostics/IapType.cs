/*
 * Kind of in-app purchase, logged as an iap event's type.
 */
namespace EvdaFen.Diagnostics
{
	public enum IapType
	{
		IapNormal,
	}
}
