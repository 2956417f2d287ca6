/*
 * Queues commands, optionally with parameters, and commits them as a batch returning an int array.
 * Per-index accessors then expose affected rows and errors.
 */
using System;

namespace DataProvider
{
	internal interface IBufferReader
	{
		void Enqueue(CommandText command);
		void EnqueueWithContext(CommandText command, QueryParameters parameters);
		void FlushBatch();
		int[] CommitBatch();
		int GetAffectedRows(int index);
		Exception GetRowError(int index);
		int CountResults();
	}
}
