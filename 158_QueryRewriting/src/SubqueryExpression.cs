using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// This expression resolves the result type of a subquery that exposes exactly one column. When
	/// the given source does not know that column, it runs the subquery once to fetch column
	/// descriptors and resolves the type against a store built from them.
	/// </summary>
	internal sealed class SubqueryExpression : QUj
	{
		public SubqueryExpression(ExistsPredicate predicate) : base(predicate)
		{
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			// The result is stored in H. When the column count is not 1, H stays null, null is
			// returned, and the resolution is tried again on the next call.
			if (this.H == null)
			{
				ColumnReference reference = (ColumnReference)this.e.Rf();
				SourceItem item = reference.i();
				ColumnCollection<NamedReference> columns = item.GetDefinitionColumns();
				if (columns.j() == 1)
				{
					NamedReference column = columns.N(0);
					// When source.QH cannot resolve the column, the source is replaced by a
					// CreateDefaultStore built over descriptors fetched from the live query.
					if (source.QH(column) == null)
					{
						DataConnection connection = (DataConnection)source.nw();
						ColumnDescriptor[] descriptors = SubqueryExpression.FetchColumns(item, connection);
						source = new CreateDefaultStore(connection, item, descriptors);
					}
					this.H = new ResultBuilder().lm(column).GetResultType(source);
				}
			}
			return this.H;
		}

		private static ColumnDescriptor[] FetchColumns(SourceItem item, DataConnection connection)
		{
			// The item is cloned first so that RemoveRelation does not change the caller's item.
			item = (SourceItem)item.Clone();
			item.RemoveRelation(ComparisonExpression.f);
			DataReaderWrapper reader = null;
			ColumnDescriptor[] columns;
			try
			{
				reader = connection.CreateCachedStore().VQ(new BoundRequest(connection, new StatementInfo(new QueryDefinition((DbObject)item), 1)), null, 2);
				columns = reader.pd();
			}
			finally
			{
				// reader.pK() is called in the finally block, so it runs even when fetching the
				// descriptors throws.
				if (reader != null)
				{
					reader.pK();
				}
			}
			return columns;
		}
	}
}
