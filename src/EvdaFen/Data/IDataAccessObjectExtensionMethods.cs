using SQLite;

namespace EvdaFen.Data
{
	public static class IDataAccessObjectExtensionMethods
	{
		public static ISQLiteConnection Connection { get; set; }

		public static IUnitOfWork UnitOfWork { get; set; }

		/// <summary>
		/// Inserts the row; an AutoIncrement primary key is filled on the object.
		/// </summary>
		public static void Create(this IDataAccessObject dataAccessObject)
		{
			Connection.Insert(dataAccessObject);
		}

		public static void Save(this IDataAccessObject dataAccessObject)
		{
			Connection.Update(dataAccessObject);
		}

		public static void Remove(this IDataAccessObject dataAccessObject)
		{
			Connection.Delete(dataAccessObject);
		}
	}
}
