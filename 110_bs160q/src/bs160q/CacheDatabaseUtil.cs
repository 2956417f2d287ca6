using System;

namespace bs160q
{
	internal sealed class CacheDatabaseUtil
	{
		private CacheDatabaseUtil()
		{
		}

		public static CacheDatabase CreateDatabase(string path)
		{
			// When LSt(path).N() holds, LSt.u() is appended unless the path already ends with it,
			// and then cache.db is appended. A null path is passed through unchanged.
			if (path != null && new LSt(path).N())
			{
				if (!path.EndsWith(LSt.u()))
				{
					path += LSt.u();
				}
				path += "cache.db";
			}
			return new CacheDatabase(path);
		}

		/// <summary>
		/// Returns true if sqlite_master has at least one row named tableName. Unlike
		/// ExecuteStatement, this method does not open the database, so the caller must open it
		/// first.
		/// </summary>
		public static bool TableExists(CacheDatabase database, string tableName)
		{
			string cmdText = BuildSelect("sqlite_master", "[name]=@p1");
			database.Prepare(cmdText);
			database.AddParameter(tableName);
			database.ExecuteQuery();
			return database.Read();
		}

		/// <summary>
		/// A null or empty condition leaves out the WHERE clause. For example, table t with
		/// condition a=1 gives SELECT * FROM t WHERE a=1;
		/// </summary>
		public static string BuildSelect(string table, string condition)
		{
			string text = "SELECT * FROM " + table;
			if (condition != null && !condition.Equals(""))
			{
				text = text + " WHERE " + condition;
			}
			text += ";";
			return text;
		}

		/// <summary>
		/// This method also leaves opening the database to the caller, and the table name is not
		/// bracketed here.
		/// </summary>
		public static void DropTable(CacheDatabase database, string tableName)
		{
			string commandText = "DROP TABLE IF EXISTS " + tableName + " ;";
			database.Prepare(commandText);
			database.ExecuteNonQuery();
		}

		/// <summary>
		/// Opens the database only if it is closed, so it can be called repeatedly on the same
		/// instance.
		/// </summary>
		public static void ExecuteStatement(CacheDatabase database, string statement)
		{
			if (database.IsClosed())
			{
				database.Open();
			}
			database.Prepare(statement);
			database.ExecuteNonQuery();
		}

		public static void CloseQuietly(CacheDatabase database)
		{
			try
			{
				if (database != null)
				{
					database.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		public static void ApplyPragmas(CacheDatabase database)
		{
			if (database == null)
			{
				return;
			}
			ExecuteStatement(database, "PRAGMA journal_mode = OFF;");
			ExecuteStatement(database, "PRAGMA synchronous = OFF;");
			ExecuteStatement(database, "PRAGMA auto_vacuum = 1;");
			ExecuteStatement(database, "PRAGMA count_changes = 0;");
		}

		/// <summary>
		/// Every column is declared with type TEXT and its name in brackets, with a comma before
		/// each column after the first. A null or empty column list runs no statement at all.
		/// </summary>
		public static void CreateTable(CacheDatabase database, LSw columns, string tableName)
		{
			if (columns == null || columns.C() <= 0)
			{
				return;
			}
			Lme sb = new Lme();
			sb.GW("CREATE TABLE [" + tableName + "] (");
			for (int i = 0; i < columns.C(); i++)
			{
				string arg = (string)columns.F(i);
				if (i > 0)
				{
					sb.GW(",");
				}
				sb.GW("[" + arg + "] TEXT");
			}
			sb.GW(");");
			ExecuteStatement(database, sb.ToString());
		}

		public static string BuildInsert(string tableName, LSw columns)
		{
			if (columns == null || columns.C() <= 0)
			{
				return null;
			}
			Lme sb = new Lme();
			sb.GW("INSERT INTO [" + tableName + "] (");
			for (int i = 0; i < columns.C(); i++)
			{
				string arg = (string)columns.F(i);
				if (i > 0)
				{
					sb.GW(",");
				}
				sb.GW("[" + arg + "]");
			}
			sb.GW(") VALUES (");
			int num = 1;
			for (int i = 0; i < columns.C(); i++)
			{
				if (i > 0)
				{
					sb.GW(",");
				}
				sb.GW("@p" + num++);
			}
			sb.GW(");");
			return sb.ToString();
		}
	}
}
