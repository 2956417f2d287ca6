/*
 * Runs SELECT statements. xs has two paths. When IV.w(bzn) holds and QueryPassthrough is off, it
 * returns a DRn built over an empty row list and given column data for the target table. Otherwise
 * it runs the query through the session in xR. xx calls CC and Ca.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class SelectStatement : QueryStatementBase
	{
		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void xx()
		{
			CC();
			Ca();
		}

		protected internal override DataCursor xs()
		{
			if ( IV.w(bzn) && ! this.D.Di(ConnectionOption.QueryPassthrough, false) )
			{
				SqlParser elhStatement = bzo;
				TableRef tpropQuery = CD();
				ContextVariableStore<string, ColumnListBuilder> elHandles = new ContextVariableStore<string, ColumnListBuilder>();
				// If the target table has columns for which PP() is true, the statement is
				// replaced by a select of only those columns from bzr, and the table's full column
				// list is stored under its lowercased name. If it has none, the original statement
				// is kept and no entry is stored.
				if ( tpropQuery != null && tpropQuery.C() != null )
				{
					MP options = new MP();
					options.T = false;
					options.V = false;
					options.M = false;
					options.J = false;
					ColumnInfo[] columns = this.D.y(tpropQuery.y(), tpropQuery.F(), tpropQuery.C(), options);
					ColumnCollection<ColumnDefinition> columnNames = new ColumnCollection<ColumnDefinition>();
					for ( int i = 0; i < columns.Length; i++ )
					{
						if ( columns[i].PP() )
						{
							columnNames.Add(new ColumnValue(columns[i].S()));
						}
					}
					if ( columnNames.v() > 0 )
					{
						CommandTemplate subquery = new CommandTemplate((CommandOptions)null);
						subquery.hj(columnNames);
						subquery.xl(bzr);
						elhStatement = new SqlParser((ProcedureMetadata)subquery);
						elHandles.S(tpropQuery.C().ToLower(), new ColumnListBuilder(columns));
					}
				}
				DRn query = new DRn(this.D, elhStatement.b(), new ResultList<RowItem>());
				query.Vh(elHandles);
				return query;
			}
			return xR();
		}

		/// <summary>
		/// Overridden with an empty body, so the base behaviour for this call does not run for
		/// SELECT.
		/// </summary>
		public override void hs(SqlParser statement)
		{
		}
		/// <summary>
		/// Prepares the request with Dl on the session, using t() for the parameters and J() as the
		/// row count argument to kh.
		/// </summary>
		protected internal override DataCursor xR()
		{
			SessionContext vc = P();
			CommandRequest map = new CommandRequest(bzo, t(), (string)null, (string)null);
			int affectedRows = J();
			bzm = vc.Dl( map);
			return vc.kh(bzm, i, affectedRows);
		}
	}
}
