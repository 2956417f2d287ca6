/*
 * Runs an INSERT statement through the provider session and turns its outcome into a one-value
 * result holding the affected-row count. PrepareSchema picks a Mode from the parsed statement, and
 * BuildStatement dispatches on it: Mode 0 runs the query as one command, Mode 1 stages rows in the
 * session and copies them with INSERT ... SELECT, Mode 3 queues one parameterized INSERT per row
 * in a batch executor, and any other Mode runs that INSERT once per row. BuildParameters caches
 * target column metadata in Parameters, which the batch, bulk and row paths share. Statements
 * whose restriction bag is set must use bulk insert.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProviderSettings
{
	internal class InsertCommand2 : StatementBase
	{
		/// <summary>
		/// Execution strategy read by BuildStatement; stays 0 unless PrepareSchema assigns it
		/// through ResolveMode.
		/// </summary>
		protected internal int Mode;
		/// <summary>
		/// Column metadata cached by BuildParameters on first use and reused for the statement's
		/// later calls.
		/// </summary>
		protected internal ColumnInfo[] Parameters;
		/// <summary>
		/// Set by ResolveSchemaInfo; when true, ExecuteBatch clears each row's binder after queuing
		/// it.
		/// </summary>
		protected internal bool BatchMode = false;

		public InsertCommand2()
			: base()
		{
			Mode = 0;
		}

		public override void ResolveSchemaInfo()
		{
			base.ResolveSchemaInfo();

			// BatchMode turns on when KeywordHelper.ny finds "PreBuildBatchParameters" in the P
			// option array; a missing option arrives as null.
			String[] strArrayValue = connection.GetStringArrayOptionOrDefault(CacheFeature.P, null);
			if (KeywordHelper.ny(strArrayValue, "PreBuildBatchParameters"))
			{
				BatchMode = true;
			}
		}

		public override void Reset()
		{
			// A buffered statement with a target releases that target from the session before the
			// base reset, but only when the session reports it with v.
			if (HasTarget() && base.buffered)
			{
				DbSession session = connection.GetCommandBuilder();
				ClientInfo target = GetTargetSource();
				if (target != null && session.v(target))
				{
					session.u(target);
				}
			}

			base.Reset();
		}

		protected internal override IRowSet BuildStatement()
		{
			// Mode 2, and any unexpected value, falls through to ExecuteRowByRow.
			if (Mode == 0)
			{
				return ExecuteReader();
			}
			else if (Mode == 1)
			{
				return ExecuteBulkInsert();
			}
			else if (Mode == 3)
			{
				return ExecuteBatch();
			}

			return ExecuteRowByRow();
		}

		protected internal IRowSet ExecuteReader()
		{
			// A data source configured read-only rejects the write unless the query is passed
			// through unchanged.
			if (connection.GetBoolSetting("readonly", false) && !connection.IsQueryPassthrough())
			{
				throw ErrorFactory.h("ExecuteException", "The read-only data source supports only SELECT queries.");
			}

			ProviderContext context = GetSession();
			IRowSet result;

			try
			{
				// A reader and data source that are already set are reused; otherwise the catalog
				// name is resolved and a new command is run, and its reader is stored in
				// dataReader.
				if (dataReader != null && dataSource != null)
				{
					result = context.VI(dataReader, base.parameters, offset);
				}
				else
				{
					base.schemaInfo = GetCatalogName();

					CommandRequest request = new CommandRequest(query, parameterMode, null, GetQueryTag());
					dataReader = context.Vm(request);
					result = context.VI(dataReader, base.parameters, offset);
				}
			}
			finally
			{
				// Runs even if execution throws, so a buffered target is always released from the
				// session when present.
				if (base.buffered && HasTarget())
				{
					DbSession session = connection.GetCommandBuilder();
					ClientInfo target = GetTargetSource();

					if (target != null && session.v(target))
					{
						session.u(target);
					}
				}
			}

			try
			{
				// If invalidation throws, the already-built result is closed before rethrowing,
				// and a failure during that close is ignored so the original exception propagates.
				InvalidateCache();

				return result;
			}
			catch (System.Exception ex)
			{
				if (result != null)
				{
					try
					{
						result.CloseSource();
					}
					catch (System.Exception ex1)
					{
					}
				}

				throw;
			}
		}

		protected internal override void MarkStart()
		{
			// A statement with a target closes the session before the base start logic runs.
			if (HasTarget())
			{
				CloseSession();
			}

			base.MarkStart();
		}

		protected internal override void PrepareSchema()
		{
			// Passthrough queries skip binding, rewriting, read-only checks and mode selection, so
			// Mode stays as it was.
			if (connection.IsQueryPassthrough())
			{
				return;
			}

			BindParameters();
			if (RewriteQuery())
			{
				base.schemaInfo = GetCatalogName();
			}

			// The read-only column check runs only when option b is on; it throws
			// ReadOnlyException before anything is executed.
			if (connection.GetBoolOption(CacheFeature.b, false))
			{
				CheckReadOnlyColumns(query.AsQueryStatement(), BuildParameters(GetSchemaCache()));
			}

			// Statements with a target keep the mode already set, and ValidateQuery requires bulk
			// insert for them.
			if (!HasTarget())
			{
				Mode = ResolveMode(GetSchemaCache(), query.GetStatement());
			}
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();

			// Raised only when allowOperation is set, the connection lacks permission m, and the
			// query parses as an INSERT statement.
			if (allowOperation && !connection.HasPermission(DQ.m) && query.AsQueryStatement() != null)
			{
				throw ErrorFactory.h("InsertStatement", "The provider does not allow the \"{0}\" operation.", "INSERT");
			}

			if (!connection.IsQueryPassthrough())
			{
				if (HasTarget() && !IsBulkInsert())
				{
					throw ErrorFactory.h("", ErrorFactory.E("Batch operations are not supported."));
				}
			}
		}

		protected internal override IRowSet WrapResult(IRowSet rowSet)
		{
			// Registers the row set with the metadata cache, reads its affected-row count, and
			// always closes the source, even if reading the count fails; the caller receives a
			// fresh result carrying only that count.
			rowSet = base.WrapResult(rowSet);
			Yr cache = connection.GetMetadataCache();
			cache.i(base.schemaInfo, query, rowSet);

			int recordsAffected;
			try
			{
				recordsAffected = rowSet.GetSourceRowCount();
			}
			finally
			{
				rowSet.CloseSource();
			}

			IRowSet recordset = new ResultBuilder(connection, null).J(recordsAffected).O();
			return recordset;
		}

		public override bool RewriteQuery()
		{
			bool result;
			// When not passed through and the permission checker accepts the query, ReplaceQuery
			// runs before the base rewrite; both branches return the base result.
			if (connection.IsQueryPassthrough() || !new PermissionChecker(connection).v(query))
			{
				result = base.RewriteQuery();
			}
			else
			{
				ReplaceQuery(query);
				result = base.RewriteQuery();
			}

			return result;
		}

		protected internal virtual bool HasTarget()
		{
			// True only when the query parses as an INSERT whose restriction bag J() is present.
			return (query != null && query.AsQueryStatement() != null && query.AsQueryStatement().J() != null);
		}

		protected internal virtual ClientInfo GetTargetSource()
		{
			if (query != null && query.AsQueryStatement() != null && query.AsQueryStatement().J() != null)
			{
				RestrictionBag restrictions = query.AsQueryStatement().J();
				return restrictions.sK();
			}

			return null;
		}

		protected internal virtual bool IsBulkInsert()
		{
			// The "General" value of option ka counts as bulk insert regardless of the provider's
			// BULK_INSERT capability.
			bool createDialect = KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.ka));
			return createDialect || KeywordHelper.ny(connection.GetBulkOperations(query.GetStatement()), "BULK_INSERT");
		}

		protected internal virtual string BuildInsertSelect(ColumnList<CommandNode> fields, ColumnInfo[] fromParameters)
		{
			RequestSender builder = RequestSender.M();
			string values = builder.A(fields);
			StringBuffer sbuf = new StringBuffer();
			// Produces INSERT INTO target (cols) SELECT cols FROM the staged source, using the
			// same column list on both sides so values map by position.
			sbuf.PC("INSERT INTO ").PC(builder.dg(base.schemaInfo)).PC(" (").PC(values).PC(") ")
					.PC("SELECT ").PC(values)
					.PC(" FROM " + builder.dg(ExpressionHelper.f(base.schemaInfo)));

			return sbuf.ToString();
		}

		protected internal virtual int ResolveMode(IParameterSource source, CommandBase statement)
		{
			if (statement is InsertCommand)
			{
				InsertCommand stmtInsert = (InsertCommand)statement;
				ColumnList<EntityLink[]> values = stmtInsert.L();
				// Only multi-row VALUES lists get a special mode; one row, or a non-INSERT
				// statement, returns 0. "General" is tested first, so it yields 3 even though
				// IsBulkInsert would also accept it.
				if (values.W() > 1)
				{
					if (KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.ka)))
					{
						return 3;
					}
					else if (IsBulkInsert())
					{
						return 1;
					}
					else
					{
						return 2;
					}
				}
			}

			return 0;
		}

		protected internal ColumnInfo[] BuildParameters(IParameterSource source)
		{
			// Only the first source is used; later calls return the cached array even if given a
			// different source.
			if (Parameters == null)
			{
				Parameters = source.Ca(base.schemaInfo.f(), base.schemaInfo.R(), base.schemaInfo.v());
			}

			return Parameters;
		}

		protected internal IRowSet ExecuteInsertStatement(ParsedStatement statement, ColumnBinder statementParameters)
		{
			CommandBase node = statement.GetStatement();
			// The statement is rendered back to text and parsed again before the column list is
			// applied; the resulting reader replaces dataReader.
			statement = ParsedStatement.Parse(RequestSender.M().df(node));

			this.ApplyColumnList(statement);

			ProviderContext context = GetSession();
			CommandRequest request = new CommandRequest(statement, this.GetParameterMode(), null, null);
			dataReader = context.Vm(request);
			IRowSet result = context.VI(dataReader, statementParameters, this.GetOffset());
			return result;
		}

		protected internal void CloseSession()
		{
			DbSession session = connection.GetCommandBuilder();

			// Session N, when present, is closed through T; otherwise S is called on the session.
			if (session.v(DbSession.N))
			{
				session.T(DbSession.N);
			}
			else
			{
				session.S();
			}
		}

		private IRowSet ExecuteBatch()
		{
			IBatchCommand batch = connection.CreateQueryExecutor(query.GetStatement());
			InsertCommand insert = query.AsQueryStatement();
			ColumnList<CommandNode> fields = insert.se();
			ColumnInfo[] fieldParameters = this.MatchColumnParameters(fields, BuildParameters(GetSchemaCache()));
			ColumnList<EntityLink[]> values = insert.L();

			StringBuffer sbuf = new StringBuffer();
			RequestSender builder = RequestSender.M();

			// For fields a and b this yields "INSERT INTO <table> (<cols>) VALUES (@a, @b)", with
			// each placeholder named after its field.
			sbuf.PC("INSERT INTO ").PC(base.schemaInfo.X()).PC(" (").PC(builder.A(fields)).PC(") VALUES (");
			for (int fieldIndex = 0; fieldIndex < fields.W(); fieldIndex++)
			{
				if (fieldIndex != 0)
				{
					sbuf.PC(", ");
				}

				sbuf.PC("@" + fields.u(fieldIndex).L());
			}

			sbuf.PC(")");

			ParsedStatement statement = ParsedStatement.Parse(sbuf.ToString());

			int recordsAffected = 0;
			int batchCount = values.W();
			for (int rowIndex = 0; rowIndex < batchCount; rowIndex++)
			{
				ColumnBinder rowParameters = new ColumnBinder(batchCount);
				EntityLink[] rowLinks = values.u(rowIndex);

				// Values bind by position: value i uses field i's name and fieldParameters[i]'s
				// type, so the matched array must line up with the field order.
				for (int valueIndex = 0; valueIndex < rowLinks.Length; valueIndex++)
				{
					object val = rowLinks[valueIndex].HV().E();
					rowParameters.Add(new ColumnValue(fields.u(valueIndex).L(), fieldParameters[valueIndex].b(), val));
				}

				batch.VU(statement, rowParameters);
				// Each row is nulled once it is queued, and the whole list is cleared after the
				// loop, so the parsed VALUES rows are no longer in the statement afterward.
				values.X(rowIndex, null);
				if (BatchMode)
				{
					rowParameters.Clear();
				}
			}

			values.Clear();

			int[] counts;
			try
			{
				counts = batch.VK();
				if (counts != null)
				{
					// Counts are summed in order, and the first entry with an error stops the loop
					// by throwing it; Va runs in the finally block either way.
					for (int i = 0; i < counts.Length; i++)
					{
						System.Exception ex = batch.CY(i);
						if (ex == null)
						{
							recordsAffected += counts[i];
						}
						else
						{
							throw ex;
						}
					}
				}
			}
			finally
			{
				batch.Va();
			}

			IRowSet recordset = new ResultBuilder(connection, null).J(recordsAffected).O();
			return recordset;
		}

		private IRowSet ExecuteBulkInsert()
		{
			InsertCommand insert = query.AsQueryStatement();

			ClientInfo target = base.schemaInfo;
			ColumnList<CommandNode> fields = insert.se();
			DbSession session = connection.GetCommandBuilder();
			ValueConverter converter = connection.GetDateFormatter();
			IRowSet result;

			try
			{
				// Registers the target with session A using the columns matched to the INSERT
				// fields before any rows are staged.
				session.A(target, this.MatchColumnParameters(insert.se(), BuildParameters(GetSchemaCache())));

				ConfigSection columnIndex = new ConfigSection();
				int index = 0;
				foreach (CommandNode field in fields.M())
				{
					// Maps each lowercased field name to its position, so fields a and B become
					// a→0 and b→1.
					columnIndex.d(field.L().ToLower(), index++);
				}

				ColumnList<EntityLink[]> values = insert.L();
				for (int rowIndex = 0; rowIndex < values.W(); rowIndex++)
				{

					EntityLink[] rowLinks = values.u(rowIndex);
					RowValues rowValues = new RowValues();

					for (int valueIndex = 0; valueIndex < rowLinks.Length; valueIndex++)
					{
						// Only literal ValueExpression entries are converted to strings with the
						// date formatter; other expressions add nothing to the row.
						if (rowLinks[valueIndex] is ValueExpression)
						{
							String str = converter.hw(((ValueExpression)rowLinks[valueIndex]).HV().E());
							rowValues.Add(str);
						}
					}

					IValueTree row;
					row = RowFactory.L();
					row.tP(true);
					row.tw(columnIndex);
					row.tD(rowValues);
					session.S(target, row);
				}

				string sql = BuildInsertSelect(fields, null);
				// The session is closed before the INSERT ... SELECT runs; the finally block then
				// releases the target and calls b even if staging or the copy fails.
				this.CloseSession();
				result = ExecuteInsertStatement(ParsedStatement.Parse(sql), null);
			}
			finally
			{
				session.u(target);
				session.b();
			}

			return result;
		}

		private IRowSet ExecuteRowByRow()
		{
			InsertCommand insert = query.AsQueryStatement();
			ColumnList<CommandNode> fields = insert.se();
			ColumnInfo[] fieldParameters = this.MatchColumnParameters(fields, BuildParameters(GetSchemaCache()));
			ColumnList<EntityLink[]> values = insert.L();

			StringBuffer sbuf = new StringBuffer();
			RequestSender builder = RequestSender.M();

			sbuf.PC("INSERT INTO ").PC(base.schemaInfo.X()).PC(" (").PC(builder.A(fields)).PC(") VALUES (");
			for (int fieldIndex = 0; fieldIndex < fields.W(); fieldIndex++)
			{
				if (fieldIndex != 0)
				{
					sbuf.PC(", ");
				}

				sbuf.PC("@" + fields.u(fieldIndex).L());
			}

			sbuf.PC(")");
			string sql = sbuf.ToString();

			int recordsAffected = 0;
			// Each row runs as its own command, and its row set is closed before the next row,
			// even when the count read fails.
			for (int rowIndex = 0; rowIndex < values.W(); rowIndex++)
			{
				ColumnBinder rowParameters = new ColumnBinder();
				EntityLink[] rowLinks = values.u(rowIndex);

				for (int valueIndex = 0; valueIndex < rowLinks.Length; valueIndex++)
				{
					object val = rowLinks[valueIndex].HV().E();
					rowParameters.Add(new ColumnValue(fields.u(valueIndex).L(), fieldParameters[valueIndex].b(), val));
				}

				IRowSet rowSet = null;

				try
				{
					rowSet = this.ExecuteInsertStatement(ParsedStatement.Parse(sql), rowParameters);
					recordsAffected += rowSet.GetSourceRowCount();
				}
				finally
				{
					if (rowSet != null)
					{
						rowSet.CloseSource();
					}
				}
			}

			IRowSet recordset = new ResultBuilder(connection, null).J(recordsAffected).O();
			return recordset;
		}

		private ColumnInfo[] MatchColumnParameters(ColumnList<CommandNode> fields, ColumnInfo[] candidates)
		{
			ColumnSet matched = new ColumnSet();
			// The outer loop runs over fields, so matches come back in field order; a field can
			// add zero or several columns, depending on how many names nF matches.
			foreach (CommandNode field in fields.M())
			{
				foreach (ColumnInfo parameter in candidates)
				{
					if (KeywordHelper.nF(field.L(), parameter.X()))
					{
						matched.h(parameter);
					}
				}
			}

			ColumnInfo[] fieldParameters = matched.L();
			return fieldParameters;
		}

		private void InvalidateCache()
		{
			try
			{
				// L(false) may return null, in which case nothing is invalidated.
				QueryCache cache = connection.GetConnectionCache().L(false);
				if (cache != null)
				{
					cache.y(KeywordHelper.Ql(base.schemaInfo.v()));
				}
			}
			catch (System.Exception ex)
			{
				// Cache failures are logged at level 4 under META and swallowed, so the insert
				// result is still returned.
				connection.LogMessage(StringFormatter.S("Cache failed: {0}", KeywordHelper.WA(ex)), 4, "META", "Cache ");
			}
		}

		private static void CheckReadOnlyColumns(InsertCommand insert, ColumnInfo[] columns)
		{
			// A null statement or null column list makes the check a no-op.
			if (insert == null || columns == null)
			{
				return;
			}

			foreach (CommandNode field in insert.se().M())
			{
				foreach (ColumnInfo column in columns)
				{
					// The first field that matches a column flagged by QQ stops the check and
					// names that field in the error.
					if (KeywordHelper.nF(field.L(), column.X()) && column.QQ())
					{
						string error = "ReadOnlyException";
						string message = "Column [{0}] could not be inserted. This column is read-only.";
						throw ErrorFactory.h(error, message, field.L());
					}
				}
			}
		}
	}
}
