/*
 * Holds one connection and at most one live command and one live reader, all reused from query to
 * query. The call order is Open, then Prepare, then AddParameter in placeholder order, then
 * ExecuteNonQuery or ExecuteReader, and then Read, FieldCount, GetName and GetValue while that
 * reader is current. Each Prepare and each execution closes the previous reader, so results must
 * be consumed before the next query starts.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data;

namespace valritec
{
	///<summary>Wraps a SQLite connection and runs parameterized queries on it.</summary>
	class SQLiteWorker
	{

		public SQLiteWorker(String filepath)
		{
			// The connection string is built by plain concatenation after a file: prefix.
			dataSource = "data source=file:"+filepath;
			connection = new AUo(dataSource);
		}

		#region Members

		#region Fields

		private AUo connection;
		private DbDataReader reader;
		private int affectedRows;
		private DbCommand command;
		private string dataSource;
		private AhD parameters = new AhD();

		#endregion
		#region Open/close

		public bool IsClosed()
		{
			// A null connection counts as closed, while any state other than Closed counts as not
			// closed.
			if (connection == null)
				return true;
			else
				return connection.State == ConnectionState.Closed;
		}



		public void Open()
		{
			if (!IsClosed())
				return;
			connection.Open();
		}

		public void Close()
		{
			if (reader != null)
				reader.Close();
			if (command != null)
				command.Dispose();
			if (connection != null)
			{
				connection.Close();
				connection.Dispose();
			}
		}
		#endregion


		#endregion

		#region Preparing

		public void Prepare(string query)
		{
			if (reader != null)
				reader.Close();
			if (command != null)
				command.Dispose();

			// Values added before Prepare are discarded here, so AddParameter must come after
			// Prepare.
			parameters.Clear();
			// -1 marks that no row count has been recorded.
			affectedRows = -1;


			command = connection.CreateCommand();
			command.CommandText = query;
		}
		#endregion
		#region Executing

		///<summary>Executes the query, and records the number of affected rows.</summary>
		public void ExecuteNonQuery()
		{
			Execute(false);
		}
		///<summary>Executes the query, and returns a resultset. The affected row count is not set.</summary>
		public void ExecuteReader()
		{
			Execute(true);
		}

		#endregion
		#region AddParameter

		public void AddParameter(Object val)
		{

			parameters.Add(val);
		}
		#endregion

		#region Private
		private void Execute(bool expectingResultSet)
		{

			if (command == null)
				return;

			// Clearing the earlier bindings lets the same command run again with new values.
			command.Parameters.Clear();

			if (reader != null)
			{
				reader.Close();
				reader = null;
			}
			affectedRows = -1;

			//Bind the parameters.
			int position = 1;
			for (int index = 0; index < parameters.Y(); index++)
			{

				object parameter = parameters.c(index);

				DbParameter dataParameter = command.CreateParameter();
				// Names are 1-based in the order values were added, so the first AddParameter
				// binds to @p1, matching the placeholders built by InsertQuery and TableExists.
				dataParameter.ParameterName = "@p" + position++;
				dataParameter.DbType = DbType.Object;

				// A null value is bound as DBNull.Value so that it reaches the database as SQL
				// NULL.
				dataParameter.Value = (parameter == null) ? DBNull.Value : parameter;

				command.Parameters.Add(dataParameter);
			}

			if (expectingResultSet)
				reader = command.ExecuteReader();
			else
				affectedRows = command.ExecuteNonQuery();

			// Values last for one execution only, so running the same command again requires
			// adding them again.
			parameters.Clear();

		}
		#endregion

		#region Results



		public bool Read()
		{
			// There is no reader after ExecuteNonQuery, since Execute nulls it, so Read then
			// returns false.
			if (reader == null)
				return false;


			return reader.Read();
		}

		public int FieldCount()
		{
			if (reader == null)
				throw new InvalidOperationException("No result set is currently available.");

			return reader.FieldCount;
		}

		public string GetName(int index)
		{
			if (reader == null)
				throw new InvalidOperationException("No result set is currently available.");
			return reader.GetName(index);

		}

		public string GetValue(int index)
		{
			if (reader == null)
				throw new InvalidOperationException("No result set is currently available.");

			// Every non-NULL column is read with GetString, so callers get values as text.
			if (reader.IsDBNull(index))
				return null;
			return reader.GetString(index);
		}






		#endregion


	}
}
