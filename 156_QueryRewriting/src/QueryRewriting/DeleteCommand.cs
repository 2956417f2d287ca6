namespace QueryRewriting
{
	/// <summary>
	/// A node that performs DeleteBulk on a table.
	/// </summary>
	internal class DeleteCommand : UpdateCommandBuilder
	{
		private ExpressionList<Expression2> schemaColumns { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public DeleteCommand()
		  : base()
		{
			cap = OptionKey.bulkUpdateHint;
		}

		/// <summary>
		/// This method validates the DeleteBulk method.
		/// </summary>
		public override void ValidateQuery()
		{
			base.ValidateQuery();
			{
				// The read-only check applies only to pass-through statements that name a target;
				// any other delete skips it.
				if (isPassThrough && query.SS() != null)
				{
					CheckReadOnly(TraceFlags.Delete, "DELETE");
				}
			}
		}

		/// <summary>
		/// Determines the batch mode for the delete; bulk delete is skipped when it is disabled and no filter is set.
		/// </summary>
		/// <param name="cmd">The data source.</param>
		/// <param name="cmdText">The query node.</param>
		/// <returns>The batch mode.</returns>
		protected internal override int GetBatchModeFor(IDataSource cmd, QueryNode cmdText)
		{
			int rband;
			// With no filter and bulk delete disabled by option, batch mode 0 is returned and the
			// base class decides nothing.
			if (query.c().Tf() == null && dataSource.PQ(OptionKey.disableBulkDelete, false))
			{
				rband = 0;
			}
			else
			{
				{
					rband = base.GetBatchModeFor(cmd, cmdText);
				}
			}

			return rband;
		}

		/// <summary>
		/// Checks whether the statement holds a table to delete from.
		/// </summary>
		/// <returns>True when the statement holds a table.</returns>
		protected internal override bool IsBatchWrapped()
		{
			// Must match the null checks in GetOwnerTable so a wrapped batch always has an owner
			// table.
			return query != null && query.SS() != null && query.SS().c() != null;
		}
		
		/// <summary>
		/// Returns the table to be deleted.
		/// </summary>
		/// <returns>Returns the table to be deleted.</returns>
		protected internal override SelectQuery GetOwnerTable()
		{
			if (query != null && query.SS() != null && query.SS().c() != null)
			{
				ColumnSetNode uS = query.SS().c();
				return uS.Tv();
			}
			return null;
		}

		/// <summary>
		/// Constructs a peek statement for the DeleteBulk command.
		/// </summary>
		/// <param name="whereClause">The where clause for the peek statement.</param>
		/// <param name="columns">The columns from the current table.</param>
		/// <returns>The peek statement for the DeleteBulk.</returns>
		protected internal override string BuildInsertSelectSql(ExpressionList<Expression2> whereClause, ColumnInfo2[] columns)
		{
			ExpressionList<Expression2> columnsToPeek = new ExpressionList<Expression2>();
			foreach (ColumnInfo2 column in columns)
			{
				// Falls back to the column's J() value when the display name is empty, so every
				// peeked column gets a reference.
				columnsToPeek.Add(new ColumnReference(StringUtil2.CZ(column.GetDisplayName()) ? column.J() : column.GetDisplayName()));
			}

			SelectNode tempView = new SelectNode(null);
			// The temp table sits in the same catalog and schema as the target, named
			// "<table>#Temp"; for a table "Orders" that is "Orders#Temp".
			string tempTableName = objectName.GetName() + "#Temp";
			tempView.iM(SelectQuery.StartQualified(objectName.GetCatalog(), objectName.GetSchema(), tempTableName).Render());
			tempView.ix(columnsToPeek);

			SimpleSelect select = new SimpleSelect(null);
			select.iM(objectName);
			select.Y(tempView);

			Printer tb = Printer.b();
			tb.k(select);
			return tb.V();
		}

		/// <summary>
		/// A DELETE statement.
		/// </summary>
		/// <param name="whereClause">The where clause.</param>
		/// <returns>The new delete statement.</returns>
		protected internal override string BuildKeySelect(ExpressionList<Expression2> whereClause)
		{
			Printer qjcTableHelper = Printer.b();
			string tblName = qjcTableHelper.Cl(objectName);

			TextBuilder statement = new TextBuilder();
			// No WHERE clause is written here; the whereClause argument is not used by this
			// method.
			statement.Md("DELETE FROM ").Md(tblName);
			return statement.ToString();
		}

		/// <summary>
		/// Determines if the DeleteBulk needs to peek prior to performing the delete.
		/// </summary>
		/// <returns>True when the application needs to peek prior to performing the delete.</returns>
		protected internal override bool UsesBulkInsert()
		{
			// Peeking is on when the peekBulkDelete option equals "General" or the statement's
			// hint text holds BULK_DELETE.
			return StringUtil2.uQ("General", dataSource.cF(OptionKey.peekBulkDelete)) || StringUtil2.uo(dataSource.cx(query.c()), "BULK_DELETE");
		}

		/// <summary>
		/// Determines the maximum number of items that can be contained within the OR-clause of the where-clause.
		/// </summary>
		/// <returns>The maximum number.</returns>
		protected internal override int GetBatchSize()
		{
			return CachedBatchSize;
		}

		/// <summary>
		/// Lazily creates the columns list of the statement.
		/// </summary>
		/// <returns>The columns.</returns>
		protected internal override ExpressionList<Expression2> GetSchemaColumns()
		{
			// Built once per command and reused on later calls.
			if (this.schemaColumns == null)
			{
				ISessionFactory factory = (ISessionFactory)session.sn(typeof(ISessionFactory));
				this.schemaColumns = factory.CreateSession(session, GetBinder(), ((QueryExecutor2)this).GetQuery().c());
			}

			return schemaColumns;
		}
	}
}
