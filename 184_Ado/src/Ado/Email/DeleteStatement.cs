/*
 * Handles DELETE statements for WriteStatementBase by supplying the delete-specific pieces. These
 * are the permission check, the target table, the temp-table and DELETE FROM text, the bulk-mode
 * choice and the parameter list. The parameter list is computed once and cached in
 * cachedParameters.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Statement for a MemoryDB DELETE statement.
	/// 
	/// </summary>
	internal sealed class DeleteStatement : WriteStatementBase
	{
		/// <summary>
		/// Filled on the first GetParameters call and returned as is afterwards, so later changes
		/// to the statement are not picked up.
		/// </summary>
		private ColumnCollection<ColumnDefinition> cachedParameters;
		/// <summary>
		/// 
		/// Creates a new SQLStatement.
		/// 
		/// </summary>
		public DeleteStatement() : base()
		{
			BatchModeKey = ConnectionOption.SQL_MULTHREAD;
		}
		/// <summary>
		/// 
		/// Performs client side validation.
		/// 
		/// </summary>
		protected internal override void ValidateStatement()
		{
			base.ValidateStatement();
			// The DELETE permission check applies only when bzx is set, OptionKey.l is not
			// granted, and the parsed statement actually has a delete part.
			if ( bzx && ! this.D.qD(OptionKey.l) && bzo.Pb() != null  )
			{
				throw q("DeleteStatement", "DELETE");
			}
		}
		protected internal override int ResolveOperationCount(SchemaSource line, ProcedureMetadata statement)
		{
			// Returns 0 when bzo.b().WV() is null and DelayConstraintCheck is on. Otherwise the
			// base class decides.
			if ( bzo.b().WV() == null && this.D.Di(ConnectionOption.DelayConstraintCheck, false) )
			{
				return 0;
			}
			return base.ResolveOperationCount(line, statement);
		}

		protected internal override bool HasTargetTable()
		{
			// True only when bzo, its delete part and that part's table source are all present.
			// GetTargetTable below checks the same chain and returns null whenever any link is
			// missing.
			return bzo != null && bzo.Pb() != null && bzo.Pb().t() != null;
		}
		protected internal override TableRef GetTargetTable()
		{
			if ( bzo != null && bzo.Pb() != null && bzo.Pb().t() != null )
			{
				TableSource query = bzo.Pb().t();
				return query.Wi();
			}
			return null;
		}
		protected internal override string BuildTempTableSql(ColumnCollection<ColumnDefinition> parameterTable, ColumnInfo[] updatableColumns)
		{
			ColumnCollection<ColumnDefinition> columns = new ColumnCollection<ColumnDefinition>();
			foreach ( ColumnInfo updatableColumn in updatableColumns )
			{
				// Each column is named by Mc(), or by S() when Mc() is empty.
				columns.Add(new ColumnValue(StringUtil2.DZ(updatableColumn.Mc()) ? updatableColumn.S() : updatableColumn.Mc()));
			}
			CommandTemplate holdersQuery = new CommandTemplate((CommandOptions)null);
			// The temp table keeps the catalog and schema of bzr and appends "#Temp" to its name,
			// so "Orders" becomes "Orders#Temp".
			string tempTable = bzr.C() + "#Temp";
			holdersQuery.xl(TableRef.t(bzr.y(), bzr.F(), tempTable).P());
			holdersQuery.hj(columns);
			SelectCommand2 delete = new SelectCommand2((CommandOptions)null);
			delete.xl(bzr);
			delete.g(holdersQuery);
			NameFormatter writer = NameFormatter.m();
			writer.C(delete);
			return writer.F();
		}
		protected internal override string BuildDeleteSql(ColumnCollection<ColumnDefinition> paramTable)
		{
			NameFormatter writer = NameFormatter.m();
			string baseName = writer.PC(bzr);
			SqlBuilder sql = new SqlBuilder();
			// The statement text is "DELETE FROM " followed by bzr as formatted by
			// NameFormatter.PC, with no WHERE clause added here.
			sql.Ra("DELETE FROM ").Ra(baseName);
			return sql.ToString();
		}

		protected internal override bool UsesBulkMode()
		{
			// Bulk mode is on when BulkOperations matches "General", or when the statement's qW
			// text matches "BULK_DELETE" under StringUtil2.Do.
			return StringUtil2.Dy("General", this.D.qT(ConnectionOption.BulkOperations)) || StringUtil2.Do(this.D.qW(bzo.b()), "BULK_DELETE");
		}
		protected internal override int GetStatementKind()
		{
			return cachedBatchSize;
		}
		protected internal override ColumnCollection<ColumnDefinition> GetParameters()
		{
			if ( cachedParameters == null )
			{
				DtE subQueryRewriteManager = (DtE)W.cM(typeof(DtE));
				cachedParameters = subQueryRewriteManager.fW( L(), K().b());
			}
			return cachedParameters;
		}
	}
}
