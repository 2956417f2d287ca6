/*
 * Handles UPSERT queries as an UpdateCommand. PrepareQuery applies bindings and adopts the result
 * name when RewriteQuery succeeds. ValidateQuery rejects the query under CacheEnabled when
 * BF(ProviderFeature.n) fails and a BJ() part exists. The target table comes from
 * CurrentQuery.BJ().H(), with false or null at the first missing link. Batch mode is always 0 and
 * all three SQL builders return null.
 */
namespace QueryEngine
{
	internal sealed class UpsertStatement : UpdateCommand
	{
		protected internal override void PrepareQuery() {
			((QueryCommandBase)this).ApplyBindings();

			if (RewriteQuery())
			{
				QualifiedName = GetResultName();
			}
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (CacheEnabled && !Connection.BF(ProviderFeature.n) && (CurrentQuery.BJ() != null))
			{
				string _publicAPIName = "UpsertStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { "UPSERT" };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}
		}

		protected internal override bool IsBulkInsert()
		{
			// Bulk needs AH to accept "BULK_UPSERT" for the target's Bv value and Ay to reject
			// "General" for ConnectionOption.l. In DeleteStatement, "General" alone turns bulk on.
			bool isBulk = StringUtil.AH(Connection.Bv(CurrentQuery.U()), "BULK_UPSERT") && !StringUtil.Ay("General", Connection.BU(ConnectionOption.l));
			return isBulk;
		}

		protected internal override int ResolveBatchMode(IConnectionSource source, DbObject target)
		{
			int batchMode = 0;
			return batchMode;
		}

		protected internal override bool HasConnection()
		{
			// Tests the same null chain as GetConnectionHandle, so both agree.
			bool hasConnection = (CurrentQuery != null) && (CurrentQuery.BJ() != null) && (CurrentQuery.BJ().H() != null);
			return hasConnection;
		}

		protected internal override TableInfo GetConnectionHandle()
		{
			TableInfo table;

			if (CurrentQuery != null && (CurrentQuery.BJ() != null) && (CurrentQuery.BJ().H() != null))
			{
				ColumnSet source;

				source = CurrentQuery.BJ().H();
				table = source.fu();
			}
			else
			{
				table = null;
			}

			return table;
		}

		protected internal override string BuildPrimaryKeyQuery(NodeList<Expression> columns)
		{
			string sql = null;
			return sql;
		}

		protected internal override string BuildInsertSelectSql(NodeList<Expression> columns, IColumnInfo[] tableColumns)
		{
			string sql = null;
			return sql;
		}

		protected internal override string BuildKeyQuery(NodeList<Expression> columns)
		{
			string sql = null;
			return sql;
		}
	}
}
