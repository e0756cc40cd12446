/*
 * Holds the four states an UpdateProgress moves through.
 */
namespace EvdaFen.WebService
{
	public enum ProgressState
	{
		NotStarted,
		InProgress,
		Complete,
		Failed,
	}
}
