/*
 * Holds one tracked statement's parameter rows and the outcome written back after its group runs:
 * an affected count that starts at zero and the error, if any.
 */
using System;

namespace QueryEngine
{
	internal class BatchEntry
	{
		private CacheQuery query;
		private ResultList<QueryParameter> parameters;
		/// <summary>
		/// BatchExecutor.ExecuteGroups sets this to 1 or 0 from the batch result row, never to a
		/// real row count.
		/// </summary>
		private int affectedCount;
		private Exception error;

		public BatchEntry(CacheQuery query, ResultList<QueryParameter> parameters)
		{
			this.query = query;
			this.parameters = parameters;
			affectedCount = 0;
		}

		public void SetAffectedCount(int count)
		{
			affectedCount = count;
		}

		public void SetError(Exception error)
		{
			this.error = error;
		}

		public int GetAffectedCount()
		{
			return affectedCount;
		}

		public Exception GetError()
		{
			return error;
		}

		public ResultList<QueryParameter> GetParameters()
		{
			return parameters;
		}
	}
}
