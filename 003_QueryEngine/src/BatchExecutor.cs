/*
 * Queues insert, update and delete statements for one connection and runs them as grouped batches.
 * TrackWithRows rewrites each statement into an insert of its columns and compared values into a
 * temporary table named after the target table and operation kind. It runs that insert at once and
 * files an entry under the group for that temp table. GetPageIndexes then runs every group's
 * combined statement, inserts first, then updates, then deletes, and copies per-row results from
 * the LastResultInfo table into the entries. resultInfoList keeps tracking order for the
 * index-based getters, and isExecuted makes the next tracked statement start a fresh batch through
 * Reset.
 */
using System;

namespace QueryEngine
{
	internal class BatchExecutor : IPageTracker
	{
		private ConnectionBase clientManager;
		/// <summary>
		/// Keyed by the uppercased temp table name, so statements for the same table and kind share
		/// one group whatever the letter case.
		/// </summary>
		protected internal TypedHashtable<string, BatchGroup> groups;
		/// <summary>
		/// Every tracked entry in the order it was tracked, across all groups; indexes passed to
		/// the GetPage* methods refer to positions here.
		/// </summary>
		private ResultList<BatchEntry> resultInfoList;
		/// <summary>
		/// Set once GetPageIndexes has run the groups; cleared again by Reset.
		/// </summary>
		private bool isExecuted;

		internal static char[] delimiters;

		public BatchExecutor(ConnectionBase clientManager)
		{
			this.clientManager = clientManager;
			groups = new TypedHashtable<string, BatchGroup>();
			resultInfoList = new ResultList<BatchEntry>();
			isExecuted = false;
		}

		public void Track(CacheQuery filterQuery)
		{
			TrackWithRows(filterQuery, null);
		}

		/// <summary>
		/// Also used by Track with a null row list. Each call adds exactly one entry, even when the
		/// temp insert then fails, because the entry is filed before the insert runs.
		/// </summary>
		public void TrackWithRows(CacheQuery filterQuery, ResultList<QueryParameter> valueList)
		{
			// Check Batch Operations
			if (! ConnectorRegistry.ConfigurationLookup.E(SettingKey._BatchOperations)) {
				throw new Exception(ErrorFactory.G("Batch operations are not supported."));
			}

			// A batch that already ran is discarded, with its temp tables dropped, before the
			// first statement of a new batch is tracked.
			if (isExecuted) {
				Reset();
			}

			ISqlExpression tableExpression = filterQuery.T();
			// The codes 1, 2 and 3 decide the temp table suffix, the run order in GetPageIndexes
			// and the statement form built by BatchGroup.BuildCommandText.
			int operationType = 0;
			if (tableExpression is InsertStatement) {
				operationType = 1;
			} else if (tableExpression is UpdateStatement) {
				operationType = 2;
			} else if (tableExpression is DeleteStatement) {
				operationType = 3;
			} else {
				throw new Exception(ErrorFactory.G("The query cannot be executed: {0} is not supported.", filterQuery.C()));
			}

			string batchKey = filterQuery.T().I();
			string tempBatchKey = null;

			try {
				// For example, a batchKey of Orders and an update give Orders_2#Temp, and the
				// group key becomes ORDERS_2#TEMP.
				tempBatchKey = batchKey + "_" + operationType + "#Temp";
				// Create temporary insert statement to obtain column names.
				SqlBuilder ddlSb1 = new SqlBuilder();
				SqlBuilder ddlSb2 = new SqlBuilder();
				// The two builders stay in step: the first gets the bracketed column names and the
				// second gets the matching values, taken from the statement's columns and then
				// from its WHERE comparisons.
				BuildColumnLists(filterQuery, ddlSb1, ddlSb2);

				SqlBuilder dmlSb = new SqlBuilder();
				// Update and delete statements are stored as rows too: an update setting Qty whose
				// WHERE compares Id with a value becomes an insert of [Qty], [Id] and their two
				// values.
				dmlSb.eW("INSERT INTO [").eW(tempBatchKey).eW("] (").eW(ddlSb1.ToString()).eW(") VALUES (").eW(ddlSb2.ToString()).eW(")");

				// From here on, filterQuery is the rewritten insert, so the stored entry and the
				// columns collected below describe the temp table and not the original statement.
				filterQuery = CacheQuery.h(dmlSb.ToString());
			}
			catch (Exception e) {
				throw new Exception(ExceptionMapper.n(e));
			}

			// obtain batchinfo
			BatchGroup batchInfo = new BatchGroup(batchKey, tempBatchKey, operationType);
			// An existing group is reused, so its temp table name and entry list carry over; the
			// new group object is kept only for the first statement of its kind and table.
			string batchInfoKey = batchInfo.GetKey();
			if (groups.ContainsKey(batchInfoKey)) {
				batchInfo = groups.Get(batchInfoKey);
			} else {
				groups.Set(batchInfoKey, batchInfo);
			}

			BatchEntry resultInfo = new BatchEntry(filterQuery, valueList);
			batchInfo.AddEntry(resultInfo);
			resultInfoList.Add(resultInfo);

			// execute
			QueryStatement cmd = new SqliteConnectStep();
			// The rewritten insert runs at once against the connection, with valueList supplying
			// the parameter rows.
			cmd.context = clientManager;
			cmd.flags = 0;
			cmd.timeout = 1;
			cmd.query = filterQuery;

			try {
				cmd.ExecuteWithParameters(valueList);
			}
			catch (Exception e) {
				throw new Exception(ExceptionMapper.n(e));
			} finally {
				// Runs whether the insert succeeded or threw, before the mapped exception leaves
				// the method.
				cmd.Reset();
			}

			// collect insert information
			batchInfo.IncrementRefCount();

			// Reached only after a successful temp insert. AddColumn ignores names already present
			// in any letter case, so the group ends up with the union of all tracked column lists
			// in first-seen order.
			ListEnumerator<NamedExpression> c = filterQuery.TM().Qg().T();
			try {
				while (c.MoveNext()) {
					NamedExpression outputColumn = c.Current;
					batchInfo.AddColumn(outputColumn.Name());
				}
			} finally {
				if (c != null) {
					((IDisposable)c).Dispose();
				}
			}
		}

		/// <summary>
		/// Needs the batch setting like the other entry points. Failures while dropping temp tables
		/// are swallowed, and the finally block still clears all groups, entries and the executed
		/// flag.
		/// </summary>
		public void Reset()
		{
			if (! ConnectorRegistry.ConfigurationLookup.E(SettingKey._BatchOperations)) {
				throw new Exception(ErrorFactory.G("Batch operations are not supported."));
			}

			try {
				if (groups != null) {
					ConnectionStringEntries keys = groups.GetKeyList();
					BulkRowsTable clientConnection = clientManager.GetMetadataReader();
					while (keys.cS()) {
						string batchKey = (string)keys.cY();
						BatchGroup batchInfo = groups.Get(batchKey);
						if (batchInfo != null) {
							clientConnection.DropTable(batchInfo.GetTempTableName());
						}
					}
				}
			} catch (Exception) {
			} finally {
				groups.Clear();
				resultInfoList.Clear();
				isExecuted = false;
			}
		}

		/// <summary>
		/// Returns one count per tracked entry in tracking order. For example, three tracked rows
		/// where the second failed give {1, 0, 1}.
		/// </summary>
		public int[] GetPageIndexes()
		{
			if (! ConnectorRegistry.ConfigurationLookup.E(SettingKey._BatchOperations)) {
				throw new Exception(ErrorFactory.G("Batch operations are not supported."));
			}

			// Calling this again without tracking anything new returns an empty array rather than
			// running the groups twice.
			if (isExecuted) {
				int[] emptyArrCounts = new int[] { };
				return emptyArrCounts;
			} else {
				// execute batches
				ExecuteGroups(1);
				// Insert groups run before update groups, and update groups run before delete
				// groups, whatever order the statements were tracked in.
				ExecuteGroups(2);
				ExecuteGroups(3);
				
				int size = 0;
				if (resultInfoList != null) {
					size = resultInfoList.h();
				}

				int[] arrCounts = new int[size];
				for (int i = 0; i < size; i++) {
					arrCounts[i] = resultInfoList.Ru(i).GetAffectedCount();
				}
				isExecuted = true;
				return arrCounts;
			}
		}

		/// <summary>
		/// An index outside 0 to GetPageCount() - 1 gives 0 here, and null in GetPageError and
		/// GetPageRows, instead of throwing.
		/// </summary>
		public int GetPageSize(int index)
		{
			int dmlCount = 0;
			if (index > -1 && index < resultInfoList.h()) {
				dmlCount = resultInfoList.Ru(index).GetAffectedCount();
			}
			return dmlCount;
		}

		public Exception GetPageError(int index)
		{
			Exception error = null;
			if (index > -1 && index < resultInfoList.h()) {
				error = resultInfoList.Ru(index).GetError();
			}
			return error;
		}

		public ResultList<QueryParameter> GetPageRows(int index)
		{
			ResultList<QueryParameter> newValues = null;
			if (index > -1 && index < resultInfoList.h()) {
				newValues = resultInfoList.Ru(index).GetParameters();
			}
			return newValues;
		}

		/// <summary>
		/// Counts tracked entries, not groups.
		/// </summary>
		public int GetPageCount()
		{
			int size = resultInfoList.h();
			return size;
		}

		/// <summary>
		/// Runs every group of one kind. A failure in one group is recorded on its entries and does
		/// not stop the remaining groups.
		/// </summary>
		private void ExecuteGroups(int operationType)
		{
			int tracingLevel = clientManager.GetVerbosity();

			BatchGroup[] batchInfos = this.GetGroups(operationType);
			foreach (BatchGroup batchInfo in batchInfos) {
				//commit as batch
				string tempBatchKey = null;
				QueryStatement cmd = null;
				// A failure while building or running the batch statement is kept here instead of
				// rethrown, so the result rows below are still read.
				Exception e = null;
				try {
					tempBatchKey = batchInfo.BuildCommandText();

					cmd = new CommandFactory().CreateFilter(clientManager, 1, tempBatchKey);
					cmd.ExecuteWithParameters(null);
				} catch (Exception t) {
					e = t;
					if (tracingLevel > 0) {
						clientManager.WriteTrace(ExceptionMapper.n(t), 0);
					}
				} finally {
					if(cmd != null){
						cmd.Reset();
					}
				}

				// obtain result infos.
				BulkRowsTable conn = clientManager.GetMetadataReader();
				// Result rows are paired with entries by position. Entries beyond the last row
				// keep a count of 0, and their error stays null unless the whole batch failed.
				IRequestParameters[] results = null;
				if (conn.TableExists("LastResultInfo")) {
					results = conn.SelectAll("LastResultInfo");
				} else {
					results = new IRequestParameters[] {};
				}

				// Operation result handling
				BatchEntry[] resultInfos = batchInfo.GetEntries();
				for (int i = 0; i < resultInfos.Length; i++) {
					Exception opError = null;
					BatchEntry opResult = resultInfos[i];
					int opSucceeded = 0;

					if (i < results.Length) {
						IRequestParameters result = results[i];
						if (result != null) {
							// A missing or unreadable Success value counts as failure, because of
							// the false default.
							if (MetadataHelper.B(result.GetText("Success"), false)) {
								opSucceeded = 1;
							}

							String message = result.GetText("ErrorMessage");
							String errorStatusCode = result.GetText("ErrorStatusCode");

							if (MetadataHelper.Hs(errorStatusCode)) 
								errorStatusCode = "BatchException";

							// An error is only created when a message is present, so a row marked
							// unsuccessful without a message gives 0 and no error.
							if (message != null) {
								opError = ErrorFactory.w(errorStatusCode, message);
							}
						}
					}
					// A failure of the whole batch statement overrides each row's own error for
					// every entry in the group.
					Exception resultError = (e != null ? e : opError);
					opResult.SetAffectedCount(opSucceeded);
					opResult.SetError(resultError);
					if (tracingLevel > 0 && resultError != null) {
						clientManager.WriteTrace(ExceptionMapper.n(resultError), 0);
					}
				}
			}
		}

		/// <summary>
		/// Group order follows the key list enumeration of the hashtable, not tracking order.
		/// </summary>
		private BatchGroup[] GetGroups(int operationType)
		{
			ResultList<BatchGroup> batchInfos = new ResultList<BatchGroup>();
			if (groups != null) {
				ConnectionStringEntries c = groups.GetKeyList();
				while (c.cS()) {
					string key = (string)c.cY();
					BatchGroup batchInfo = groups.Get(key);
					if (batchInfo.GetKind() == operationType) {
						batchInfos.Add(batchInfo);
					}
				}
			}
			BatchGroup[] resArr = batchInfos.M(typeof(BatchGroup));
			return resArr;
		}

		/// <summary>
		/// Fills the temp insert's column list and value list from one DML statement.
		/// </summary>
		private static void BuildColumnLists(CacheQuery query, SqlBuilder ddlSb1, SqlBuilder ddlSb2)
		{
			ISqlExpression filterCommand = query.T();
			AppendColumns(filterCommand.Qg(), ddlSb1, ddlSb2);
			AppendCondition(filterCommand.QV(), ddlSb1, ddlSb2);
		}

		/// <summary>
		/// Aliased columns contribute their own expression text. Other columns are evaluated and
		/// written as NULL or as a quoted literal.
		/// </summary>
		private static void AppendColumns(ExpressionList<NamedExpression> columns, SqlBuilder ddlSb1, SqlBuilder ddlSb2)
		{
			ListEnumerator<NamedExpression> c = columns.T();
			try {
				while (c.MoveNext()) {
					NamedExpression column = c.Current;
					if (ddlSb1.B() > 0) {
						ddlSb1.eW(", ");
						ddlSb2.eW(", ");
					}
					ddlSb1.eW("[").eW(column.Name()).eW("]");
					if (column.IsAliased()) {
						ddlSb2.eW(((CommandType)(object)column).v());
					} else if (column.EvaluateValue().GetDataType() == ParameterDirection2.Null) {
						ddlSb2.eW("NULL");
					} else {
						ddlSb2.eW("'").eW(QuoteLiteral(column.EvaluateValue().GetText(""))).eW("'");
					}
				}
			} finally {
				if (c != null) {
					((IDisposable)c).Dispose();
				}
			}
		}

		/// <summary>
		/// Walks comparisons joined by logical conditions, recursing into both sides whatever the
		/// operator. Each comparison with a column side adds one column and value pair.
		/// </summary>
		private static void AppendCondition(Condition expression, SqlBuilder ddlSb1, SqlBuilder ddlSb2)
		{
			// Either side of a comparison may hold the column; the other side supplies either raw
			// text or an evaluated value.
			if (expression is ComparisonCondition) {
				ComparisonCondition parsedExpression = (ComparisonCondition)expression;
				string colName = null;
				string value = null;
				DataValue paramValue = null;

				if (parsedExpression.IsLeftBoolean()) {
					value = ((ColumnDefinition2)(object)parsedExpression.Left()).y();
				} else if (parsedExpression.Left() is CommandType) {
					colName = ((CommandType)(object)parsedExpression.Left()).M();
				} else if (parsedExpression.Left() is ColumnDefinition2) {
					paramValue = ((ColumnDefinition2)(object)parsedExpression.Left()).QO();
				} else if (parsedExpression.Left() is FunctionCall2) {
					paramValue = ((FunctionCall2)(object)parsedExpression.Left()).Evaluate();
				}

				if (parsedExpression.IsRightBoolean()) {
					value = ((ColumnDefinition2)(object)parsedExpression.Right()).y();
				} else if (parsedExpression.Right() is CommandType) {
					colName = ((CommandType)(object)parsedExpression.Right()).M();
				} else if (parsedExpression.Right() is ColumnDefinition2) {
					paramValue = ((ColumnDefinition2)(object)parsedExpression.Right()).QO();
				} else if (parsedExpression.Right() is FunctionCall2) {
					paramValue = ((FunctionCall2)(object)parsedExpression.Right()).Evaluate();
				}

				// The pair is appended only when this check on the column name passes.
				if (! MetadataHelper.Hs(colName)) {
					if (ddlSb1.B() > 0) {
						ddlSb1.eW(", ");
						ddlSb2.eW(", ");
					}
					ddlSb1.eW("[").eW(colName).eW("]");

					// Raw text is written unquoted; evaluated values become NULL or a quoted
					// literal, as in AppendColumns.
					if (value != null) {
						ddlSb2.eW(value);
					} else {
						if (paramValue.GetDataType() == ParameterDirection2.Null) {
							ddlSb2.eW("NULL");
						} else {
							ddlSb2.eW("'").eW(QuoteLiteral(paramValue.GetText(""))).eW("'");
						}
					}
				}
			} else if (expression is LogicalCondition) {
				// AND and OR are treated alike: both sides add their comparisons in
				// left-then-right order.
				LogicalCondition parsedExpression = (LogicalCondition)expression;

				if (parsedExpression.Left() is Condition) {
					AppendCondition((Condition)(object)parsedExpression.Left(), ddlSb1, ddlSb2);
				}
				if (parsedExpression.Right() is Condition) {
					AppendCondition((Condition)(object)parsedExpression.Right(), ddlSb1, ddlSb2);
				}
			}
		}

		/// <summary>
		/// Doubles single quotes so the value fits inside a SQL string literal, for example O'Brien
		/// becomes O''Brien; null is returned unchanged.
		/// </summary>
		private static string QuoteLiteral(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}
	}
}
