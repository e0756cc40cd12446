// Stand-in for the studio's sqlite-net fork: the non-generic Query whose rows are indexed row[0], over sqlite-net-pcl.
using System;
using System.Collections.Generic;

namespace SQLite
{
	public static class SQLiteConnectionQueryExtensions
	{
		public static List<object[]> Query(this ISQLiteConnection connection, string sql, params object[] args)
		{
			var rows = new List<object[]>();
			var stmt = SQLite3.Prepare2(connection.Handle, sql);
			try
			{
				for (int i = 0; i < args.Length; i++)
					Bind(stmt, i + 1, args[i]);
				SQLite3.Result r;
				while ((r = SQLite3.Step(stmt)) == SQLite3.Result.Row)
				{
					var row = new object[SQLite3.ColumnCount(stmt)];
					for (int i = 0; i < row.Length; i++)
						row[i] = ReadColumn(stmt, i);
					rows.Add(row);
				}
				if (r != SQLite3.Result.Done)
					throw SQLiteException.New(r, SQLite3.GetErrmsg(connection.Handle));
			}
			finally
			{
				SQLite3.Finalize(stmt);
			}
			return rows;
		}

		static void Bind(SQLitePCL.sqlite3_stmt stmt, int index, object value)
		{
			if (value == null) SQLite3.BindNull(stmt, index);
			else if (value is string) SQLite3.BindText(stmt, index, (string)value, -1, new IntPtr(-1));
			else if (value is byte[]) SQLite3.BindBlob(stmt, index, (byte[])value, ((byte[])value).Length, new IntPtr(-1));
			else if (value is float || value is double || value is decimal) SQLite3.BindDouble(stmt, index, Convert.ToDouble(value));
			else SQLite3.BindInt64(stmt, index, Convert.ToInt64(value));
		}

		// integers come back as int where they fit: callers unbox them with (int)
		static object ReadColumn(SQLitePCL.sqlite3_stmt stmt, int index)
		{
			switch (SQLite3.ColumnType(stmt, index))
			{
				case SQLite3.ColType.Integer:
					long l = SQLite3.ColumnInt64(stmt, index);
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				case SQLite3.ColType.Float:
					return SQLite3.ColumnDouble(stmt, index);
				case SQLite3.ColType.Text:
					return SQLite3.ColumnString(stmt, index);
				case SQLite3.ColType.Blob:
					return SQLite3.ColumnByteArray(stmt, index);
				default:
					return null;
			}
		}
	}
}
