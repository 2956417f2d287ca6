/*
 * Translates count queries. IsAggregateAllowed accepts one shape of count aggregate on top of
 * whatever the base translator allows. Before CreateTranslator builds a QueryTranslator over the
 * column collection, it walks the request tree and adds every expression name missing from that
 * collection as a column marked "other:filterable". ValidateStatement keeps the statement for the
 * later aggregate check.
 */
using System;

namespace QueryEngine
{
	class CountCommand : SafeQueryTranslator
	{
		private ColumnSet statement;

		protected internal override ITransactionState ValidateStatement(ColumnSet a)
		{
			// Kept because IsAggregateAllowed reads it, so that check depends on ValidateStatement
			// having run first.
			this.statement = a;
			ITransactionState h = base.ValidateStatement(a);
			return h;
		}

		protected internal override DataReader2 CreateTranslator(ColumnMetadataCollection a, DbObject h)
		{
			// Runs before the QueryTranslator is created so that the added filterable columns are
			// already in a.
			AddFilterableColumns();
			DataReader2 i = new QueryTranslator(h, a);
			return i;
		}

		protected internal override bool IsAggregateAllowed(Expression a)
		{
			bool h, i;

			if (a is AggregateTerm)
			{
				// All four conditions must hold to accept the term here; if any fails, the
				// decision falls to the base class.
				h = statement.fJ().fv() == 1;
				h = h && statement.fw() == null;
				h = h && StringUtil.Ay(a.e(), "count");
				h = h && ((AggregateTerm) a).V().A(0) is ProjectionClause;
				
				if (h)
				{
					i = true;
					return i;
				}
			}

			i = base.IsAggregateAllowed(a);

			return i;
		}

		private void AddFilterableColumns()
		{
			try
			{
				FilterableAttributeFilter h = new FilterableAttributeFilter(this.metadataProvider);
				h.VisitNode(Request.C());
			}
			catch (Exception)
			{
			}
		}

		private sealed class FilterableAttributeFilter : QueryTreeRewriter
		{
			private ColumnMetadataCollection columns;
			public FilterableAttributeFilter(ColumnMetadataCollection a)
			{
				this.columns = a;
			}

			protected override Expression Rewrite(Expression a)
			{
				Expression h;

				// Only names not found (index -1) get a column, so a name met twice adds one
				// column.
				if (this.columns.IndexOfColumnByName(a.e(), a.n()) == - 1)
				{
					this.columns.Q(CreateFilterableColumn(a.e()));
				}

				h = base.Rewrite(a);

				return h;
			}

			private IColumnInfo CreateFilterableColumn(string a)
			{
				ConnectionContext3 h = new ConnectionContext3();
				h.R("other:filterable", "true");
				IColumnInfo i = new IColumnInfo(new IColumnInfo(a, ""), h);

				return i;
			}
		}
	}
}
