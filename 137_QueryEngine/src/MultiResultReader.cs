/*
 * Presents a StatementBatch's results as one reader by holding the reader of the current statement
 * and forwarding calls to it. NextResultSet closes that reader, releases the current statement,
 * advances the batch and runs the next statement with the batch's parameters. Close closes the
 * current reader and releases the whole batch. Exceptions from the forwarded calls are rethrown
 * wrapped in a CdcException.
 */
using System;

namespace QueryEngine
{
	internal class MultiResultReader : DataReader, IMultiResult
	{
		private StatementBatch statementBatch;
		private DataReader currentReader;

		public MultiResultReader(StatementBatch multipleStatement, DataReader resultSet)
		{
			statementBatch = multipleStatement;
			currentReader = resultSet;
		}

		/// <summary>
		/// Returns false when the batch is cancelled, has no further statement, or the next
		/// statement yields no reader; currentReader then still refers to the reader just closed.
		/// With two statements, the first call moves to the second and returns true, and the next
		/// call returns false.
		/// </summary>
		public bool NextResultSet()
		{
			try
			{
				if (currentReader != null)
					currentReader.Close();
				if (statementBatch.GetConnection() != null)
					statementBatch.GetConnection().Release();
				if (!statementBatch.IsCancelled() && statementBatch.GetPreparedHandle())
				{
					QueryCommandBase stmt = statementBatch.GetConnection();
					if (stmt == null)
						throw new CdcException("EvdeFenStatement", ErrorFactory2.x("No statement to execute.", new object[0]));
					DataReader rs = stmt.Execute(statementBatch.GetParameters());
					if (rs == null)
						return false;
					currentReader = rs;
					return true;
				}
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex));
			}
			return false;
		}

		public bool IsDone()
		{
			// True only when the current reader implements IRowReader, so a null reader gives
			// false.
			return currentReader is IRowReader ? true : false;
		}

		public bool Read()
		{
			try
			{
				if (currentReader != null)
					return currentReader.Read();
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
			return false;
		}

		public bool HasRows()
		{
			try
			{
				if (currentReader != null)
					return currentReader.HasRows();
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
			return false;
		}

		public bool IsNull(int ordinal)
		{
			try
			{
				if (currentReader != null)
					return currentReader.IsNull(ordinal);
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
			return false;
		}

		public void Close()
		{
			try
			{
				if (currentReader != null)
					currentReader.Close();
				if (statementBatch != null)
					statementBatch.Release();
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
		}

		public IColumnInfo[] GetColumns()
		{
			try
			{
				if (currentReader != null)
					return currentReader.GetColumns();
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
			return null;
		}

		public object GetValue(int ordinal)
		{
			try
			{
				return currentReader.GetValue(ordinal);
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
		}

		public object GetMappedValue(int ordinal, int subordinal)
		{
			try
			{
				return currentReader.GetMappedValue(ordinal, subordinal);
			}
			catch (Exception ex)
			{
				throw new CdcException("MultipleResultSet", ExceptionFormatter.k(ex), ex);
			}
		}

		public int FieldCount()
		{
			if (currentReader != null)
				return currentReader.FieldCount();
			return 0;
		}

		public int RowCount()
		{
			if (currentReader != null)
				return currentReader.RowCount();
			// -1 is returned when there is no current reader.
			return -1;
		}

		public void ApplyFilter(IVisitor2 valueTransform)
		{
			currentReader.ApplyFilter(valueTransform);
		}

		public DataReader GetCurrentReader()
		{
			DataReader rs = currentReader;
			return rs;
		}

	}
}
