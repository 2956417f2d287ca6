/*
 * DbCommand base whose subclasses expose their parameters for batched execution.
 */
using System.Data.Common;
using System.Collections.Generic;
using System.Security.Cryptography;



namespace QueryEngine
{
	internal abstract class BatchableCommand : DbCommand
	{

		internal abstract List<QueryParameter> GetBatchParameters();
	}
}
