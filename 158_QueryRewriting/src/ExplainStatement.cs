/*
 * Runs an EXPLAIN statement. When ActiveConnection.HB() holds, a copy of the whole query is
 * prepared, adjusted through lw and sent to the data source. Otherwise the inner query is
 * validated, prepared on a root source and executed while ExplainMode captures its plan, and the
 * result is wrapped when capture started.
 */
using cdo19x;
using cdo95k;
using cdo108k;
using cdo130k;
using cdo137k;
using cdo138k;
using us.sk;
using cdo32k;
using cdo94k;
using cdo32k.arc;
using System;

namespace QueryRewriting
{    
    internal class ExplainStatement : QueryCommandBase
    {
		public override DataReaderWrapper CreateStatement()
		{
			IDataSource source = GetStatementFactory();
			if (ActiveConnection.HB())
			{
				QueryDefinition query = (QueryDefinition)CurrentQuery.RV();
				IOptions options = new IOptions(query, GetTimeout());
				ISqlContext statement = CreatePreparedStatement(source, options);
				statement.lw(statement.pf().s().i(true).G());
				return source.VQ(statement, Parameters, GetRowLimit());
			}

			// The checks run in order and stop at the first failure: an EXPLAIN part must exist,
			// the inner query must have j(), it must not be another EXPLAIN, and it must have a
			// B() part.
			QueryDefinition explainQuery = (QueryDefinition)CurrentQuery.RV();
			ExplainStatement3 explain = explainQuery.WH();
			if (explain == null)
				throw CacheErrorFactory.W(ErrorCode.General, "Invalid EXPLAIN statement");
			QueryDefinition innerQuery = explain.GetStatement();
			if (innerQuery == null || innerQuery.j() == null)
				throw CacheErrorFactory.W(ErrorCode.General, "EXPLAIN requires a valid query to analyze");
			if (innerQuery.WH() != null)
				throw CacheErrorFactory.W(ErrorCode.General, "EXPLAIN cannot be nested");
			if (innerQuery.B() == null)
				throw CacheErrorFactory.W(ErrorCode.General, "EXPLAIN supports only SELECT queries");
			// Local EXPLAIN needs a root source. Any other source gets a message that points to
			// QueryPassThrough.
			if (!ExecutionModel.IsRootSource(source))
				throw CacheErrorFactory.W(ErrorCode.General, "EXPLAIN describes only client-side execution plan for the SELECT query. It is not supported by this driver configuration. If your database supports EXPLAIN natively, set QueryPassThrough=true to pass the statement directly to the data source.");
            string fileName = explain.GetOption("FileName");
            // A FileName option only logs a trace message that names the file.
            if (!StringUtil.uu(fileName))
                GetConnection().Y(TraceOptions.HashNonStringFlag, "writing EXPLAIN statement result to the file " + fileName);
            ApplyColumnSelection(innerQuery);
			IOptions innerOptions = new IOptions(innerQuery, GetTimeout());
			ISqlContext innerStatement = CreatePreparedStatement(source, innerOptions);

			// explainStarted decides whether execution errors may be swallowed and whether the
			// result is wrapped.
			bool explainStarted = ExplainMode.TryStart(explain, innerStatement);
            DataReaderWrapper result = null;
            try
            {
				result = source.VQ(innerStatement, Parameters, GetRowLimit());
			}
			catch(Exception)
			{
				// Execution errors are swallowed only when explain capture started and verbose mode is off,
				// so a plan can still be returned even when the query fails.
				if(ExplainMode.IsVerbose(innerStatement) || !explainStarted)
					throw;
			}
			finally
			{
                // The wrap is in finally. After a swallowed failure it wraps a null result; after
                // a rethrow it still runs, but its value is lost.
                if(explainStarted)
					result = ExplainMode.WrapResults(innerStatement, result);
			}

			return result;
		}
    }
}
