/*
 * Wraps the first batch found in a connection's statement builder chain, forwarding each batch
 * call to it and adding auto-commit handling and logging. Each distinct query text is prepared
 * once through BatchSizeCalculator before being queued. With a logger and a verbosity of at least
 * 2, each queued statement is recorded by command kind and table together with its position in the
 * inner batch. After execution, those records are grouped into per-table summaries using the inner
 * batch's row counts and errors. A verbosity of 4 or more also logs each query text and parameter
 * list.
 */
using System;
using System.Data.Common;
namespace DataProvider
{
    /// <summary>
    /// Batch command that delegates to the batch of the connection's statement chain and logs the executed operations.
    /// </summary>
    internal class BatchCommand2 : BatchState
    {
        private ConnectionContext connection;
        /// <summary>
        /// Null when the chain holds no BatchState or the search threw; every forwarding method
        /// then does nothing or returns 0, null or an empty array.
        /// </summary>
        private BatchState innerBatch;
        /// <summary>
        /// Query texts already passed to BatchSizeCalculator.r; only the keys matter, since the
        /// value is always "true". Cleared by ResetState.
        /// </summary>
        private ConnectionProperties<string, string> preparedQueries;
        /// <summary>
        /// Read once at construction from the DisableAutoCommitInBatch connection value, falling
        /// back to the option setting and then to true.
        /// </summary>
        private bool disableAutoCommit;
        private Logger logger;
        private int verbosity;
        /// <summary>
        /// Starts at 1 and is incremented after every ExecuteBatch attempt, whether it succeeds or
        /// fails.
        /// </summary>
        internal int ExecuteCount = 1;
        /// <summary>
        /// Records per command kind, filled by RecordOperation and cleared after each execution and
        /// by ResetState.
        /// </summary>
        private ConnectionProperties<CommandKind, RecordList2<QueuedOperation>> batchOperations = new ConnectionProperties<CommandKind, RecordList2<QueuedOperation>>();

        public BatchCommand2(ConnectionContext context)
        {
            connection=context;
            preparedQueries=new ConnectionProperties<string,string>();
            try{
            // Any exception while walking the chain is swallowed, leaving innerBatch null.
            innerBatch=FindInnerBatch(context);}catch(Exception ){}
            disableAutoCommit=connection.GetBoolValue("DisableAutoCommitInBatch", connection.GetBoolSetting(ConnectionOption.DisableAutoCommitInBatch,true));
            verbosity=connection.GetVerbosity();
            logger=connection.GetEventLog();
            if(!(null== logger|| verbosity< 2))
            {
                batchOperations = new ConnectionProperties<CommandKind, RecordList2<QueuedOperation>>();
            }
        }
	    
	    private void RecordOperation(ParsedStatement query)
	    {
		    // Must run after the inner AddBatch call, when the new entry is the last one: with a
		    // batch size of 3, its index is 2. LogBatchOperations later passes that index to
		    // GetAffectedRows and GetBatchError.
		    int index= innerBatch.GetBatchSize() -1;
		    CommandKind kind=query.GetKind();
		    // Statements without a node are recorded with a null table and later logged as UNKNOWN
		    // TABLE.
		    QualifiedName table=query.GetNode()==null?null:query.GetNode().GX();
		    if(!batchOperations.ContainsKey(kind))
		    {
			    batchOperations.I(kind, new RecordList2<QueuedOperation>());
		    }
		    batchOperations.j(kind).Add(new QueuedOperation(index, table));
	    }

        public void AddBatch (EvdeFenStatement statement, ParsedStatement query)
        {
            if (null != innerBatch)
            {
                // Preparation happens before logging and before the statement reaches the inner
                // batch.
                PrepareQuery(query);
                if (null != logger && verbosity >= 4)
                {
		                SqlBuilder builder=new SqlBuilder();
		                builder.NM("Executing general addbatch operation.");
		                builder.NM(" Query:");
		                builder.NM(query.GetNode() == null ? query.GetText() : query.GetNode().ToString());
		                builder.NM(".");
		                    connection.GetEventLog().a(4, LogEntry.SqlBulkLog, builder.ToString());
                }
                innerBatch.AddBatch(statement, query);
    		     
                // Recording must follow the inner call so that the index taken from GetBatchSize
                // points at this statement.
                if (null != logger && verbosity >= 2){
                    this.RecordOperation(query);
                }
		            
            }
        }

        public void AddBatchWithParameters(EvdeFenStatement statement, ParsedStatement query, TypedValueList parameters)
        {
            if (null != innerBatch)
            {
            	
                PrepareQuery(query);
                if (null != logger && verbosity >= 4)
                {
		                SqlBuilder builder=new SqlBuilder();
		            builder.NM("Executing general addbatch operation.");
		                builder.NM(" Query:");
		                string queryText = query.GetNode() == null ? query.GetText() : query.GetNode().ToString();
		            builder.NM(queryText);
		                builder.NM(".");
		                    connection.GetEventLog().a(4, LogEntry.SqlBulkLog, builder.ToString());
                }
                innerBatch.AddBatchWithParameters(statement, query, parameters);
                
                if (null != logger)
                {
		            
		            
		            if (verbosity >= 4)
		            {
		                SqlBuilder builder=new SqlBuilder();
		                builder.NM("Inserted data. Parameters:");
		            	// Builds a comma-separated list: for parameters 5, null and the SGG.k
		            	// marker, the message is "Inserted data.
		            	// Parameters:5,[null],EXPLICIT_NULL.".
		            	for (int i = 0; i < parameters.E(); i++) {
		        	            if (i > 0) {
		     				        builder.NM(",");
		    					    }
		        	            TypedValue parameter = parameters.p(i);
		            		    object value = parameter.GetValue();
		            		    // A plain null prints as [null], whereas the SGG.k object, matched
		            		    // by reference rather than by value, prints as EXPLICIT_NULL.
		            		    if (value == null)
		            		    {
		            			    builder.NM("[null]");
		            		    }else if(object.ReferenceEquals(value,SGG.k))
		            		    {
		            			    builder.NM("EXPLICIT_NULL");
		            		    }
		            		    else 
		            		    {
		            			    builder.NM(value);
		            		    }
		     		    }
		     		    builder.NM (".");
		                    connection.GetEventLog().a(4, LogEntry.SqlBulkLog, builder.ToString());
		            }
		            if (verbosity >= 2){
		                this.RecordOperation(query);
		            }
	            }
		            
            }
        }

        public void ResetState ()
        {
            // Once the prepared texts are cleared, the next AddBatch prepares each query again.
            preparedQueries.Clear();
            if (null != innerBatch)
            {
                innerBatch.ResetState();
            }
            if (null != batchOperations)
            {
                batchOperations.Clear();
            }
        }

        public int[] ExecuteBatch ()
        {
            // True only when auto-commit was on and this method switched it off; it decides both
            // the commit after execution and the switch back in finally.
            bool restoreAutoCommit = false;
            try
            {
            	if(disableAutoCommit && IsAutoCommitEnabled()){
                    	restoreAutoCommit=ChangeAutoCommit(false);
            	}
            }
            catch(Exception error)
            {
            
                // A failure while checking or switching auto-commit is logged at level 2, and
                // execution proceeds in the current mode.
                connection.WriteLog(2, LogEntry.SqlBulkLog, error.Message);
            }	
            try
            {
                // Without an inner batch, the result is an empty array, not null.
                int[] results = new int[0];
                if (null != innerBatch)
                {
                    results = innerBatch.ExecuteBatch();
                    if(restoreAutoCommit){
                    	// A commit is issued only when this method turned auto-commit off; if it
                    	// was already off, no commit happens here.
                    	connection.CommitTransaction();
                    }
                }
                if (null != logger && verbosity >= 2)
                {
                    // Runs before finally clears batchOperations, since the summary reads those
                    // records.
                    LogBatchOperations();
                }
                return results;
            }
            catch (Exception error)
            {
            	// Any failure, including one from the commit or from logging, rolls back and is
            	// rethrown wrapped in a DetailedException that keeps the original as its inner
            	// exception.
            	connection.RollbackTransaction();
                throw new DetailedException("Batch", ExceptionFormatter.T(error), error);
            }
            finally
            {
                if (null != batchOperations)
                {
                    batchOperations.Clear();
                }
                ExecuteCount ++;
                // Auto-commit is switched back on whether execution succeeded or failed.
                if(restoreAutoCommit){
                	ChangeAutoCommit(true);
                }
                
            }
        }
        /// <summary>
        /// Dumps existing batch operations.
        /// </summary>
        private void LogBatchOperations ()
        {
            // Within each kind, entries are grouped by qualified table name in order of first
            // appearance. For example, Insert records on A, B, A give two lines: A with 2
            // operations and B with 1, each with summed affected rows and a failure count.
            ConnectionStringEnumerator keys = StringUtil.xL<CommandKind, RecordList2<QueuedOperation>>(batchOperations);
            while(keys.ie())
            {
                CommandKind kind= (CommandKind)keys.ib();
                RecordList2<QueuedOperation> infoList = batchOperations.j(kind);
                // Marks entries already counted into an earlier group, so that each entry is
                // reported once.
                bool[] logged = new bool[infoList.Length()];
                int operations = 0;
                int failures = 0;
                int affectedRows = 0;
                string operation = kind.ToString();
                for (int i = 0; i < infoList.Length(); i++)
                {
                    if (logged[i])
                    {
                        continue;
                    }
                    // The counters restart for every new group.
                    operations = 0;
                    affectedRows = 0;
                    failures = 0;
                    QueuedOperation first = infoList.GetAt(i);
                    string type = first.Command == null ? "UNKNOWN TABLE" : first.Command.GetQualifiedName();
                    for (int j = i; j < infoList.Length(); j++)
                    {
                        if (logged[j])
                        {
                            continue;
                        }
                        QueuedOperation op = infoList.GetAt(j);
                        string opType = op.Command == null ? "UNKNOWN TABLE" : op.Command.GetQualifiedName();
                        // Entries for other tables are left for a later pass of the outer loop.
                        if (!opType.Equals(type))
                        {
                            continue;
                        }
                        logged[j] = true;
                        operations ++;
                        affectedRows+=GetAffectedRows(op.Index);
                        if(GetBatchError(op.Index) != null)
                        {
                            // Each failing entry also gets its own level-1 error line before the
                            // group summary.
                            connection.GetEventLog().a(1, LogEntry.SqlBulkLog, "Executing batch failed. Error: " + StringUtil.xB(GetBatchError(op.Index)));
                            failures++;
                        }
                    }
                    string msg = LocalizedMessages2.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", operation,type,operations,affectedRows,failures);
                    connection.WriteLog(2, LogEntry.SqlBulkLog, msg);
                }
            }
        }

        /// <summary>
        /// Returns 0 without an inner batch, so LogBatchOperations then reports zero affected rows.
        /// </summary>
        public int GetAffectedRows(int index)
        {
            return null != innerBatch ? innerBatch.GetAffectedRows(index) : 0;
        }

        /// <summary>
        /// Returns null without an inner batch, so no failures are counted.
        /// </summary>
        public Exception GetBatchError(int index)
        {
            return null != innerBatch ? innerBatch.GetBatchError(index) : null;
        }

        public int GetBatchSize()
        {
            return null != innerBatch ? innerBatch.GetBatchSize() : 0;
        }

        public void SetOption(string name,string value)
        {
            if (null != innerBatch)
            {
                innerBatch.SetOption(name, value);
            }
        }
        /// <summary>
        /// Walks from GetHeaderInfo through GetInner and returns the first builder that is a
        /// BatchState, or null when the chain ends without one.
        /// </summary>
        private static BatchState FindInnerBatch ( ConnectionContext context)
        {
            IStatementBuilder builder = context.GetHeaderInfo();
            while (null != builder)
            {
                if(builder is BatchState)
                {
                    return (BatchState)builder;
                }
                builder = builder.GetInner();
            }
            return null;
        }
        private bool IsAutoCommitEnabled ( )
        {
        	// The result of CheckConnection decides whether auto-commit is treated as on.
        	bool enabled = connection.CheckConnection();
        	return enabled;
        }
        private bool ChangeAutoCommit (bool enabled)
        {
        	connection.SetAutoCommit(enabled);
        	// Always reports a change once SetAutoCommit returns; if it throws instead, the
        	// caller's flag stays false.
        	bool changed=true;
        	return changed;
        }
        private void PrepareQuery (ParsedStatement query)
        {
            // Null queries and queries without text are neither prepared nor cached.
            if (null != query && null!= query.GetText())
            {
                if(preparedQueries.ContainsKey(query.GetText()))
                {
                    return;
                }
                // Runs once per distinct query text until ResetState clears the cache.
                BatchSizeCalculator.r(query,connection);
                preparedQueries.I(query.GetText(),"true");
            }
        }
    }

    /// <summary>
    /// Pairs an inner-batch index with the table of the queued statement; Command may be null.
    /// </summary>
    internal sealed class QueuedOperation
    {
        public readonly int Index;
        public readonly QualifiedName Command;
        internal QueuedOperation(int index,QualifiedName command)
        {
            this.Index= index;
            this.Command = command;
        }
    }
}
