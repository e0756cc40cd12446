namespace EvdaFen.Data
{
	/// <summary>
	/// A table row that can be created, saved and removed through IDataAccessObjectExtensionMethods.
	/// </summary>
	public interface IDataAccessObject
	{
	}
}
