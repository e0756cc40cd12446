using SQLite;

namespace EvdaFen.Data
{
	/// <summary>
	/// Holds the connection the data access objects work on while the database is connected.
	/// </summary>
	public class UnitOfWork : IUnitOfWork
	{
		public ISQLiteConnection Connection { get; set; }
	}
}
