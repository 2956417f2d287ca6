/*
 * Comparer of CandidateEntry values that exposes its execution context.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IRowComparer : IComparer<CandidateEntry>
	{
		IExecutionContext GetContext();
	}
}
