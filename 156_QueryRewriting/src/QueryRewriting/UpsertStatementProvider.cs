/*
 * Prepares UPSERT commands on top of the insert command. It picks a batch mode from the row count
 * and the upsert mode option, finds the owner table from the upsert's target node, and prints an
 * UPSERT statement whose update part sets the same columns.
 */
namespace QueryRewriting
{
	internal class UpsertStatementProvider : InsertCommand
	{
		public override void PrepareExecution()
		{
			// When the flag is set, no binding, rewriting or batch-mode setup happens.
			if (dataSource.ReadLeadingFlag()) {
				return;
			}
			BindParameters();
			if (TryRewriteQuery())
			{
				// The object name is re-read only after a successful rewrite.
				objectName = GetObjectNameValue();
			}
			if (((dataSource.GetConnectionStringBuilder().IsLegacyMode() == false) && closeOnCompletion))
			{
				GetStatementInfo();
			}
			BatchMode = GetBatchMode();
		}
		protected internal override int GetBatchModeFor(IDataSource baton, QueryNode st)
		{
			int batchMode;
			if (st is UpsertStatement)
			{
				UpsertStatement upsert = ((UpsertStatement) st);
				ExpressionList<Expression[]> rows = upsert.GetRows();
				// Example: three rows with UpsertMode 'general' give 3 whatever the bulk support;
				// a single row, or any non-upsert statement, gives 0.
				if ((rows.Count() > 1))
				{
					if (StringUtil2.EqualsIgnoreCase("General", dataSource.GetStringOption(OptionKey.UpsertMode)))
					{
						batchMode = 3;
					}
					else if (UsesBulkInsert())
					{
						batchMode = 1;
					}
					else
					{
						batchMode = 2;
					}
				}
				else
				{
					batchMode = 0;
				}
			}
			else
			{
				batchMode = 0;
			}
			return batchMode;
		}
		public override void ValidateQuery()
		{
			base.ValidateQuery();
			if ((isPassThrough 
						&& (query.GetUpsert() != null))) {
				CheckReadOnly(TraceFlags.Upsert, "UPSERT");
			}
		}
		protected internal override bool UsesBulkInsert()
		{
			bool usesBulk;
			// Bulk use needs BULK_UPSERT among the bulk operation names and an UpsertMode other
			// than General.
			usesBulk = (StringUtil2.Contains(dataSource.GetBulkOperationNames(query.GetStatement()), "BULK_UPSERT") 
						&& (StringUtil2.EqualsIgnoreCase("General", dataSource.GetStringOption(OptionKey.UpsertMode)) == false));
			return usesBulk;
		}
		protected internal override bool IsBatchWrapped()
		{
			bool wrapped;
			wrapped = ((query != null) 
						&& ((query.GetUpsert() != null) 
						&& (query.GetUpsert().GetTargetNode() != null)));
			return wrapped;
		}
		protected internal override SelectQuery GetOwnerTable()
		{
			SelectQuery owner;
			// Null whenever the query, its upsert or the upsert's target node is missing, matching
			// the test in IsBatchWrapped.
			if (((query == null) 
						|| ((query.GetUpsert() == null) 
						|| (query.GetUpsert().GetTargetNode() == null)))) {
				owner = null;
			}
			else {
				ColumnSetNode tm = query.GetUpsert().GetTargetNode();
				owner = tm.ToSelectQuery();
			}
			return owner;
		}
		protected internal override string BuildInsertSelectSql(ExpressionList<Expression2> columnsToBind, ColumnInfo2[] columns)
		{
			string sql;
			UpsertStatement upsertStatement = new UpsertStatement((ConnectionOptions)null);
			upsertStatement.SetTarget(objectName);
			upsertStatement.SetColumns(columnsToBind);
			ColumnSetNode updateStatement = new SelectNode((ConnectionOptions)null);
			// The update part targets the normalized object name, while the upsert itself keeps
			// the name as given.
			updateStatement.SetTarget(NameNormalizer.Normalize(objectName));
			updateStatement.SetColumns(columnsToBind);
			upsertStatement.SetUpdate(updateStatement);
			Printer printer = Printer.Create();
			printer.Print(upsertStatement);
			sql = printer.GetText();
			return sql;
		}
	}
}
