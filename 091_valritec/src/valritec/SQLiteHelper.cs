using System;

namespace valritec
{
	///<summary>Contains static methods that enhance the programmer's abilities to use SQLite.</summary>
	sealed class SQLiteHelper
	{
		private SQLiteHelper() { }


		///<summary>Creates a SQLiteWorker based on the path to the database.</summary>
		///<param name="path">The path to the database that you are trying to use.</param>
		public static SQLiteWorker CreateWorker(string path)
		{
			// Only when the Ahm check passes is "cache.db" appended, after adding Ahm.d() if the
			// path does not already end with it. Otherwise the path is passed on as given,
			// including null.
			if (path != null && new Ahm(path).p())
			{
				if (!path.EndsWith(Ahm.d()))
				{
					path += Ahm.d();
				}
				path += "cache.db";
			}

			return new SQLiteWorker(path);

		}

		///<summary>Returns a boolean indicating the existence of a table.</summary>
		///<param name="table">The name of the table.</param>
		public static bool TableExists(SQLiteWorker sqlite, string table)
		{
			// The name goes in as @p1. Any schema object with that name counts, because only the
			// name is matched. The reader stays open on the worker afterwards.
			string sql = SelectQuery("sqlite_master", "[name]=@p1");
			sqlite.Prepare(sql);
			sqlite.AddParameter(table);
			sqlite.ExecuteReader();
			return sqlite.Read();

		}
		///<summary>Returns a query selecting all columns and rows of a table given a condition.</summary>
		///<param name="tableName">The name of the table.</param>
		///<param name="condition">The condition.</param>
		///<returns>A valid SQLite query that will get all columns and rows of the table where condition is true.</returns>
		public static string SelectQuery(string tableName, string condition)
		{
			// Table name and condition are inserted as given. For example, ("t", "") gives "SELECT
			// * FROM t;" and ("t", "x=1") gives "SELECT * FROM t WHERE x=1;".
			string sql = "SELECT * FROM " + tableName;
			if (condition != null && !condition.Equals(""))
			{
				sql += " WHERE " + condition;
			}
			sql += ";";
			return sql;
		}
		public static void DropTable(SQLiteWorker connection, string tableName)
		{
			// IF EXISTS makes dropping a missing table a no-op. Unlike ExecuteQuery, this does not
			// open the worker.
			string commandText = "DROP TABLE IF EXISTS " + tableName + " ;";
			connection.Prepare(commandText);
			connection.ExecuteNonQuery();
		}

		///<summary>Executes a non-parameterized query.</summary>
		public static void ExecuteQuery(SQLiteWorker connection, string query)
		{
			// Opens on first use, so a new worker can run statements directly.
			if (connection.IsClosed())
				connection.Open();

			connection.Prepare(query);
			connection.ExecuteNonQuery();
		}
		///<summary>Closes a SQLiteWorker without throwing an exception in failure.</summary>
		///<param name="connection">The worker.</param>
		public static void CloseQuietly(SQLiteWorker connection)
		{
			// Exceptions from Close are ignored so this can be called during cleanup.
			try
			{
				if (connection != null)
				{
					connection.Close();
				}
			}
			catch (Exception) { }

		}
		///<summary>Enhances performance.</summary>
		public static void Optimize(SQLiteWorker connection)
		{
			if (connection == null)
				return;

			// With journaling and sync off, writes go faster, but a crash can leave the cache file
			// damaged. In SQLite, auto_vacuum only takes effect if it is set before any table is
			// created.
			ExecuteQuery(connection, "PRAGMA journal_mode = OFF;");
			ExecuteQuery(connection, "PRAGMA synchronous = OFF;");
			ExecuteQuery(connection, "PRAGMA auto_vacuum = 1;");
			ExecuteQuery(connection, "PRAGMA count_changes = 0;");
		}

		///<summary>Creates a table whose columns all hold text.</summary>
		public static void CreateTable(SQLiteWorker connection, AhD columns, string tableName)
		{
			// A null or empty column list creates no table.
			if (columns == null || columns.Y() <= 0)
				return;

			AUm create = new AUm();
			// Names are put in square brackets. For example, columns a and b on table T give
			// "CREATE TABLE [T] ([a] TEXT,[b] TEXT);".
			create.gE("CREATE TABLE [" + tableName + "] (");


			for (int i = 0; i < columns.Y(); i++)
			{
				string name = (string)columns.c(i);

				if (i > 0)
				{
					create.gE(",");
				}

				create.gE("[" + name + "] TEXT");
			}
			create.gE(");");

			ExecuteQuery(connection, create.ToString());


		}

		///<summary>Builds a parameterized insert query for the given fields.</summary>
		public static string InsertQuery(string table, AhD fields)
		{
			// Callers must handle null when no fields are given.
			if (fields == null || fields.Y() <= 0)
			{
				return null;
			}

			AUm insert = new AUm();
			insert.gE("INSERT INTO [" + table + "] (");

			for (int i = 0; i < fields.Y(); i++) { string name = (string)fields.c(i); if (i > 0) { insert.gE(","); } insert.gE("[" + name + "]"); }
			insert.gE(") VALUES (");

			// Placeholders use the same @pN names that Execute binds. For example, fields x and y
			// give "INSERT INTO [T] ([x],[y]) VALUES (@p1,@p2);", and values must be added in
			// field order.
			int position = 1;
			for (int i = 0; i < fields.Y(); i++) { if (i > 0) { insert.gE(","); } insert.gE("@p" + position++); }
			insert.gE(");");

			return insert.ToString();
		}

	}
}
