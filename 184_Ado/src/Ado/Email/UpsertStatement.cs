/*
 * Supplies the UPSERT-specific parts of InsertCommand2. BindParameters resolves the target into
 * bzr, checks permissions, and then sets BatchMode, in that order. ComputeBatchMode picks a
 * numeric mode from the row count and the bulk settings. BuildInsertSelect writes the statement
 * text that reads from the parameter source.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Summary description for UpsertStatement.
	/// 
	/// </summary>
	internal sealed class UpsertStatement : InsertCommand2
	{
		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void BindParameters()
		{
			CC();
			if ( ResolveColumns() )
			{
				bzr = CD();
			}
			// ValidatePermissions runs only when bzw is set and this.D.SS().X() is false.
			// BatchMode is set last, after bzr has been resolved.
			if ( ! this.D.SS().X() && bzw )
			{
				ValidatePermissions();
			}
			BatchMode = ResolveBatchMode();
		}
		protected internal override int ComputeBatchMode(SchemaSource line, ProcedureMetadata statement)
		{
			if ( statement is tPM )
			{
				tPM updateImpl = (tPM)statement;
				ColumnCollection<RowData[]> conditions = updateImpl.P();
				// A tPM with at most one row in P() gives 0. With more rows: 3 when BulkOperations
				// matches "General", 1 when IsBulkInsert is true, otherwise 2. Any other statement
				// type gives 0.
				if ( conditions.v() <= 1 )
				{
					return 0;
				}
				if ( StringUtil2.Dy("General", this.D.qT(ConnectionOption.BulkOperations)) )
				{
					return 3;
				}
				if ( IsBulkInsert() )
				{
					return 1;
				}
				else
				{
					return 2;
				}
			}
			return 0;
		}
		protected internal override void ValidateInsert()
		{
			base.ValidateInsert();
			if ( bzx && ! this.D.qD(OptionKey.g) && bzo.PC() != null  )
			{
				throw q("UpsertStatement", "UPSERT");
			}
		}

		protected internal override bool IsBulkInsert()
		{
			// True only when the qW text matches "BULK_UPSERT" and BulkOperations does not match
			// "General".
			return StringUtil2.Do(this.D.qW(bzo.b()), "BULK_UPSERT") && !StringUtil2.Dy("General", this.D.qT( ConnectionOption.BulkOperations));
		}

		protected internal override bool HasTarget()
		{
			return bzo != null && bzo.PC() != null && bzo.PC().g() != null;
		}
		protected internal override TableRef GetTargetTable()
		{
			if ( bzo != null && bzo.PC() != null && bzo.PC().g() != null )
			{
				TableSource source = bzo.PC().g();
				return source.Wi();
			}
			return null;
		}
		protected internal override string BuildInsertSelect(ColumnCollection<ColumnDefinition> parameterTable, ColumnInfo[] updatableColumns)
		{
			// The statement targets bzr with the given columns and reads the same columns from the
			// source named by ParameterCollector.JJ(bzr).
			tPM update = new tPM((CommandOptions)null);
			update.xl(bzr);
			update.hj(parameterTable);
			TableSource source = new CommandTemplate((CommandOptions)null);
			source.xl( ParameterCollector.JJ(bzr) );
			source.hj(parameterTable);
			update.H(source);
			NameFormatter writer = NameFormatter.m();
			writer.C(update);
			return writer.F();
		}
	}
}
