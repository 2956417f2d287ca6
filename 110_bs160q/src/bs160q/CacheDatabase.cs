/*
 * Wraps a single Lmj connection for the file-based SQLite cache and holds at most one prepared
 * command and one open reader at a time. Callers follow a fixed order: Open, then Prepare, then
 * AddParameter once per placeholder, then ExecuteQuery or ExecuteNonQuery, and after a query, Read
 * plus the field getters. Prepare and Execute both close any earlier reader, so a result set stays
 * valid only until the next call to either.
 */
using System;
using System.Data;
using System.Data.Common;

namespace bs160q
{
	internal class CacheDatabase
	{
		/// <summary>
		/// The connection is created in the constructor but not opened there; Open or
		/// CacheDatabaseUtil.ExecuteStatement must open it first.
		/// </summary>
		private Lmj connection;

		/// <summary>
		/// This reader holds the result of the most recent ExecuteQuery and is null after a
		/// non-query, so Read returns false and the getters throw.
		/// </summary>
		private DbDataReader reader = null;

		private int affectedRows;

		private DbCommand command = null;

		private string connectionString;

		private LSw parameters = new LSw();


		public CacheDatabase(string path)
		{
			this.connectionString = "data source=file:" + path;
			this.connection = new Lmj(this.connectionString);
		}


		/// <summary>
		/// A connection in any state other than Closed counts as open, so Open will not reopen it.
		/// </summary>
		public bool IsClosed()
		{
			return (this.connection == null) ? true : (this.connection.State == ConnectionState.Closed);
		}

		public void Open()
		{
			if (!this.IsClosed())
			{
				return;
			}
			this.connection.Open();
		}

		/// <summary>
		/// Disposes the command and the connection. The object cannot be reused afterwards because
		/// the constructor is the only place a connection is created.
		/// </summary>
		public void Close()
		{
			if (this.reader != null)
			{
				this.reader.Close();
			}
			if (this.command != null)
			{
				this.command.Dispose();
			}
			if (this.connection != null)
			{
				this.connection.Close();
				this.connection.Dispose();
			}
		}

		/// <summary>
		/// Clearing the parameter list here means any AddParameter call made before Prepare is
		/// discarded.
		/// </summary>
		public void Prepare(string commandText)
		{
			if (this.reader != null)
			{
				this.reader.Close();
			}
			if (this.command != null)
			{
				this.command.Dispose();
			}
			this.parameters.Clear();
			affectedRows = -1;
			this.command = this.connection.CreateCommand();
			this.command.CommandText = commandText;
		}

		public void ExecuteNonQuery()
		{
			this.Execute(false);
		}

		public void ExecuteQuery()
		{
			this.Execute(true);
		}

		public void AddParameter(object value)
		{
			this.parameters.Add(value);
		}

		/// <summary>
		/// Does nothing if Prepare has not been called. Parameters are rebuilt from the pending
		/// list on every call, so each execution needs fresh AddParameter calls.
		/// </summary>
		private void Execute(bool returnsRows)
		{
			if (this.command == null)
			{
				return;
			}
			this.command.Parameters.Clear();
			if (this.reader != null)
			{
				this.reader.Close();
				reader = null;
			}
			affectedRows = -1;
			// Numbering starts at 1, so the third value added binds to @p3, matching the
			// placeholders that CacheDatabaseUtil.BuildInsert writes. A null value is sent as
			// DBNull.
			int num = 1;
			for (int i = 0; i < this.parameters.C(); i++)
			{
				object value = this.parameters.F(i);
				DbParameter dbParameter = this.command.CreateParameter();
				dbParameter.ParameterName = "@p" + num++;
				dbParameter.DbType = DbType.Object;
				dbParameter.Value = (value != null) ? value : DBNull.Value;
				this.command.Parameters.Add(dbParameter);
			}
			if (returnsRows)
			{
				reader = this.command.ExecuteReader();
			}
			else
			{
				affectedRows = this.command.ExecuteNonQuery();
			}
			// The pending list is cleared only after a successful execution. If the execute call
			// throws, the values remain until the next Prepare.
			this.parameters.Clear();
		}

		public bool Read()
		{
			// Returns false when no query result exists, so a lookup that was never run looks the
			// same as one that returned no rows.
			return (this.reader == null) ? false : this.reader.Read();
		}

		public int GetFieldCount()
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException("No result set is currently available.");
			}
			return this.reader.FieldCount;
		}

		public string GetFieldName(int index)
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException("No result set is currently available.");
			}
			return this.reader.GetName(index);
		}

		public string GetString(int index)
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException("No result set is currently available.");
			}
			return this.reader.GetString(index);
		}
	}
}
