/*
 * Holds the SQLite connection that data access work runs on.
 */
using SQLite;

namespace EvdaFen.Data
{
	public interface IUnitOfWork
	{
		ISQLiteConnection Connection { get; set; }
	}
}
