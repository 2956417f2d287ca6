/*
 * Handles DELETE queries as an UpdateCommand by overriding its hooks: validation, batch mode,
 * target table lookup, SQL builders and bulk detection. The constructor selects ConnectionOption.m
 * as the batch option. The table lookups follow CurrentQuery.Q().j() and yield false or null at
 * the first missing link in that chain.
 */
namespace QueryEngine
{
	internal sealed class DeleteStatement : UpdateCommand
	{
		public DeleteStatement()
			: base()
		{
			BatchOption = ConnectionOption.m;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			// Rejection needs all three conditions: CacheEnabled, a false BF(ProviderFeature.y),
			// and a non-null CurrentQuery.Q().
			if (CacheEnabled && !Connection.BF(ProviderFeature.y) && CurrentQuery.Q() != null)
			{
				string _publicAPIName = "DeleteStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { "DELETE" };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}
		}

		protected internal override int ResolveBatchMode(IConnectionSource source, DbObject target)
		{
			int batchMode;

			// The base batch mode is used when CurrentQuery.U().fw() is non-null or
			// iX(ConnectionOption.H) is false. Only a query without fw() and with the option set
			// gets mode 0.
			if (CurrentQuery.U().fw() != null || !Connection.iX(ConnectionOption.H, false))
			{
				batchMode = base.ResolveBatchMode(source, target);
			}
			else
			{
				batchMode = 0;
			}

			return batchMode;
		}

		protected internal override bool HasConnection()
		{
			// Tests the same null chain as GetConnectionHandle, so the two always agree on whether
			// a table is available.
			bool hasConnection = (CurrentQuery != null) && (CurrentQuery.Q() != null) && (CurrentQuery.Q().j() != null);
			return hasConnection;
		}

		protected internal override TableInfo GetConnectionHandle()
		{
			TableInfo table;

			if (CurrentQuery != null && (CurrentQuery.Q() != null) && (CurrentQuery.Q().j() != null))
			{
				ColumnSet source;

				source = CurrentQuery.Q().j();
				table = source.fu();
			}
			else
			{
				table = null;
			}

			return table;
		}

		protected internal override string BuildInsertSelectSql(NodeList<Expression> columns, IColumnInfo[] tableColumns)
		{
			NodeList<Expression> selectColumns;
			JoinStatement select;
			DeleteSelect delete;
			SqlDialect dialect;
			string sql;

			selectColumns = new NodeList<Expression>();

			foreach (IColumnInfo column in tableColumns)
			{
				// Each table column is selected by its mu() name, falling back to mf() when mu()
				// is empty.
				selectColumns.Add(new ColumnExpression(!StringUtil.wF(column.mu()) ? column.mu() : column.mf()));
			}

			select = new JoinStatement(null);
			// The select reads from a table in the same catalog and schema whose name has "#Temp"
			// appended; for example, Orders reads from Orders#Temp. The resulting DELETE targets
			// QualifiedName.
			select.KP(new TableInfo(QualifiedName.I(), QualifiedName.V(), QualifiedName.A() + "#Temp"));
			select.KX(selectColumns);

			delete = new DeleteSelect(null);
			delete.KP(QualifiedName);
			delete.M(select);
			dialect = SqlDialect.U();
			dialect.n(delete);

			sql = dialect.C();

			return sql;
		}

		protected internal override string BuildKeyQuery(NodeList<Expression> columns)
		{
			SqlDialect dialect;
			string tableName;
			SqlBuilder builder;
			string sql;

			dialect = SqlDialect.U();
			tableName = dialect.mI(QualifiedName);
			builder = new SqlBuilder();

			// The columns argument is not used; the query is an unfiltered DELETE FROM the
			// dialect-formatted table name.
			builder.Py("DELETE FROM ").Py(tableName);

			sql = builder.ToString();

			return sql;
		}

		protected internal override bool IsBulkInsert()
		{
			// Bulk applies when StringUtil.Ay accepts "General" for the ConnectionOption.l value,
			// or StringUtil.AH accepts "BULK_DELETE" for the target's Bv value.
			bool isBulk = StringUtil.Ay("General", Connection.BU(ConnectionOption.l)) || StringUtil.AH(Connection.Bv(CurrentQuery.U()), "BULK_DELETE");
			return isBulk;
		}

		protected internal override int GetSequenceValue()
		{
			int sequenceValue = SequenceValue;
			return sequenceValue;
		}
	}
}
