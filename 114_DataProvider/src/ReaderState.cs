/*
 * Holds a statement with its parameters, a row index that starts at 0, and the last error. The
 * index and the error are set and read through plain accessors, while the statement and parameters
 * are fixed at construction and have no getters.
 */
using System;

namespace DataProvider
{
	internal class ReaderState
	{
		private CommandText statement;

		private QueryParameters parameters;

		private int rowIndex;

		private Exception error;

		public ReaderState(CommandText statement, QueryParameters parameters)
		{
			this.statement = statement;
			this.parameters = parameters;
			rowIndex = 0;
		}

		public void SetRowIndex(int index)
		{
			rowIndex = index;
		}

		public void SetError(Exception exception)
		{
			error = exception;
		}

		public int GetRowIndex()
		{
			int num = rowIndex;
			return num;
		}

		public Exception GetError()
		{
			Exception result = error;
			return result;
		}
	}
}
