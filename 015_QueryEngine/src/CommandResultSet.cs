/*
 * Runs a DbCommand and exposes its outcome as a result set. The constructor executes it either as
 * a reader, wrapping the current result in a SingleResultSet, or as a non-query, keeping only the
 * affected-row count. Most reads delegate to the current SingleResultSet and return false, null or
 * zero when there is none. IsReadOnly advances the shared reader to its next result, and Close
 * releases the result, the reader and the command in that order.
 */
namespace QueryEngine
{
	using System;
	using System.Data.Common;

	/// <summary>
	/// @exclude
	/// </summary>
	internal class CommandResultSet : IResultSet, IFlagProvider
	{
		protected internal DbCommand Command = null;
		private DbDataReader reader = null;
		private SingleResultSet resultSet = null;
		/// <summary>
		/// Set only on the non-query path; with a reader it stays -1, which GetFieldCount returns
		/// once no current result remains.
		/// </summary>
		private int recordsAffected = -1;
		private bool convertValues = true;

		private BaseSchemaProvider schemaProvider;

		public CommandResultSet(DbCommand command, BaseSchemaProvider provider, bool executeReader)
		{
			Command = command;
			schemaProvider = provider;
			int affected = -1;
			DbDataReader dataReader = null;
			if(executeReader)
			{
				dataReader = Command.ExecuteReader();
				if(dataReader.FieldCount <= 0)
				{
					affected = dataReader.RecordsAffected;
				}

				reader = dataReader;
			}
			else
			{
				affected = Command.ExecuteNonQuery();
			}

			if(executeReader)
			{
				// The wrapper receives a null command, so disposing the command is left to Close
				// here.
				resultSet = new SingleResultSet(null, dataReader, -1, schemaProvider);
				resultSet.SetConvertValues(convertValues);
			}
			else
			{
				recordsAffected = affected;
			}
		}

		public bool HasRows()
		{
			try
			{
				if(resultSet != null)
				{
					return resultSet.HasRows();
				}
			}
			catch(Exception e)
			{
				// Errors from the wrapped result are rethrown as ConnectionException tagged
				// RealMultipleResultSet.
				throw new ConnectionException("RealMultipleResultSet", CryptoException.e(e));
			}

			return false;
		}


		public bool IsClosed()
		{
			try
			{
				if(resultSet != null)
				{
					return resultSet.IsClosed();
				}
			}
			catch(Exception e)
			{
				throw new ConnectionException("RealMultipleResultSet", CryptoException.e(e));
			}

			return false;
		}

		public bool HasRowAt(int index)
		{
			try
			{
				if(resultSet != null)
				{
					return resultSet.HasRowAt(index);
				}
			}
			catch(Exception e)
			{
				throw new ConnectionException("RealMultipleResultSet", CryptoException.e(e));
			}

			return false;
		}

		public void Close()
		{
			if(resultSet != null)
			{
				resultSet.Close();
			}

			if(reader != null)
			{
				reader.Close();
			}

			if(Command != null)
			{
				try
				{
					Command.Dispose();
				}
				catch(Exception)
				{
				}
			}
		}

		public ColumnDefinition[] GetColumns()
		{
			try
			{
				if(resultSet != null)
				{
					return resultSet.GetColumns();
				}
			}
			catch(Exception e)
			{
				throw new ConnectionException("RealMultipleResultSet", CryptoException.e(e));
			}
			return null;
		}

		/// <summary>
		/// Requires a current result, since it reads resultSet directly.
		/// </summary>
		public object GetValueAt(int index)
		{
			object value = resultSet.GetValueAt(index);
			return value;
		}

		public object GetValueRange(int index, int type)
		{
			object value = resultSet.GetValueRange(index, type);
			return value;
		}

		public int GetRowCount()
		{
			int count;
			if(resultSet != null)
			{
				count = resultSet.GetRowCount();
			}
			else
			{
				count = 0;
			}

			return count;
		}

		public int GetFieldCount()
		{
			int count;
			if(resultSet != null)
			{
				count = resultSet.GetFieldCount();
			}
			else
			{
				count = recordsAffected;
			}
			return count;
		}

		public void CloseInto(IValueSink sink)
		{
		}

		public bool IsReadOnly()
		{
			bool hasResult;

			// A current result that implements IParameterSet is closed before moving on; other
			// results are replaced without being closed here.
			if(resultSet != null && resultSet is IParameterSet)
			{
				resultSet.Close();
			}

			// Returns true only when NextResult produced another result, which becomes the current
			// one; otherwise the current result is cleared.
			if(reader != null && reader.NextResult())
			{
				resultSet = new SingleResultSet(null, reader, -1, schemaProvider);
				resultSet.SetConvertValues(convertValues);
			}
			else
			{
				resultSet = null;
			}

			hasResult = (resultSet != null);

			return hasResult;
		}

		public bool IsEnabled()
		{
			bool isParameterSet = (resultSet != null && resultSet is IParameterSet);
			if(isParameterSet)
			{
				return true;
			}
			return false;
		}
	}
}
