/*
 * Runs data statements against the session's driver and adds the validation and query rewrites
 * done before the auto-cache logic in the base class. PrepareCache validates the request and binds
 * its columns using metadata from the first metadata session in the driver's parent chain.
 * ApplyRules short-circuits constant WHERE clauses and reapplies options. ProcessResult passes
 * each result cursor to the session's event sink, creating the sink on first use.
 */
using System;
namespace DataProvider
{
	internal class ProviderSelectStatement : AutoCacheStatement
	{
		protected internal override void PrepareCache()
		{
			base.PrepareCache();
			// Validation and binding run only when the request holds a select, update, delete,
			// insert, upsert or cache clause.
			if (this.Request.GetSelect() != null || this.Request.GetUpdate() != null || this.Request.GetDelete() != null || this.Request.GetInsert() != null || this.Request.GetUpsert() != null || this.Request.GetCacheClause() != null)
			{
				new QueryValidator(this.Session).Validate(this.Request);
				Database database = this.Session.GetDriver();
				ColumnInfo[] columns = null;
				// The search stops at the first MetadataSession even if reading its columns fails;
				// the failure is swallowed and the binder then gets null columns.
				while (database != null)
				{
					if (database is MetadataSession)
					{
						try
						{
							MetadataSession metadata = new MetadataSession(null);
							metadata.SetDriver(this.Session);
							TableRef table = this.Request.GetStatement().GetTable();
							if (table != null)
							{
								columns = metadata.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
							}
						}
						catch (Exception)
						{
						}
						break;
					}
					database = database.GetParentSession();
				}
				new ColumnBinder(columns).Bind(this.Request);
			}
		}
		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			// GROUP BY is rejected with error 402 unless ConfigKey.SupportsGroupBy is set.
			if (this.Request.GetSelect() != null && this.Request.GetSelect().GetGroupBy().Size() > 0 && !ProviderBootstrap.Settings.HasFlag(ConfigKey.SupportsGroupBy))
			{
				throw ExceptionFactory.CreateException(402);
			}
		}
		protected internal override IRecordCursor ProcessResult(IRecordCursor cursor)
		{
			cursor = base.ProcessResult(cursor);
			CommandContext context = this.Session.GetEventSink();
			// The first result creates and stores the sink using this statement's cache key and
			// request; later results reuse it.
			if (context == null)
			{
				context = new CommandContext(this.Session, this.CacheKey, this.Request);
				this.Session.SetEventSink(context);
			}
			context.SetPreCommand(cursor);
			return cursor;
		}
		protected internal override IRecordCursor CreateBaseResultSet()
		{
			Database database = this.Session.GetDriver();
			CommandRequest request = new CommandRequest(this.Request, this.GetExecutionMode());
			int offset = this.GetOffset();
			IRecordCursor result = database.ExecuteQuery(request, this.Arguments, offset);
			return result;
		}
		public override bool ApplyRules()
		{
			bool flag = false;
			if (this.Request.GetSelect() != null)
			{
				RelationChecker.Validate(this.Request.GetSelect());
			}
			if (this.Request.GetSelect() != null)
			{
				QueryNormalizer.AssignColumnNames(this.Request.GetSelect().GetColumns());
			}
			// Skipped while tracing. A constant false WHERE sets Offset to 2, while a constant
			// true WHERE rebuilds the request through the default dialect and marks it changed.
			if (!this.Session.IsTraceEnabled() && ProviderBootstrap.Settings.GetFlag(ConfigKey.OptimizeConstantWhere, true) && this.Request.GetSelect() != null && this.Request.GetSelect().GetWhere() != null && this.Request.GetSelect().GetWhere().IsConstant())
			{
				SqlValue value = this.Request.GetSelect().GetWhere().GetConstantValue();
				if (value.GetValueKind() == ValueKind.Boolean && !value.GetBool(true))
				{
					this.Offset = 2;
				}
				else
				{
					if (value.Equals(true))
					{
						SqlDialect2 dialect = SqlDialect2.CreateDefault();
						dialect.ApplyTableReference(this.Request.GetSelect());
						dialect.ApplyIndex(null);
						this.SetRequest(CommandText.FromStatement(dialect.GetStatement()));
						flag = true;
					}
				}
			}
			CacheScope originalStatement = this.Request.GetStatement();
			this.ApplyOptions(this.Request);
			// A different statement object after ApplyOptions means a rewrite happened, so the
			// date format is applied again.
			if (originalStatement != this.Request.GetStatement())
			{
				flag = true;
				this.ApplyDateFormat();
			}
			flag |= base.ApplyRules();
			return flag;
		}
		public override void ApplyOptions(CommandText statement)
		{
			base.ApplyOptions(statement);
			try
			{
				// Alias rewriting needs tracing off, RewriteAliases set and a named cache key;
				// only the column list is copied back into the statement.
				if (!this.Session.IsTraceEnabled() && ProviderBootstrap.Settings.GetFlag(ConfigKey.RewriteAliases, false) && this.CacheKey != null && !NameUtil.IsEmpty(this.CacheKey.GetName()))
				{
					CommandText rewritten = SqlQueryRewriter.RewriteStatement(statement, this);
					if (!rewritten.Equals(statement))
					{
						statement.GetStatement().SetColumns(rewritten.GetStatement().GetColumns());
					}
				}
			}
			catch (Exception ex)
			{
				// A failed rewrite is logged at level 2 and the statement is left as it was.
				this.Session.Log(MessageFormatter.Format("Warning: {0}", new object[]
				{
					NameUtil.GetMessage(ex)
				}), 2);
			}
		}
	}
}
