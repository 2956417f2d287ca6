/*
 * Turns columns of an analyzer's statement into ExtendedDescriptor lists by running
 * ColumnAnalyzer.Visit with a collecting visitor. Descriptors are numbered in the order they are
 * visited.
 */
namespace QueryEngine
{
	internal sealed class ColumnResolver4
	{
		public IQueryNode GetStatement()
		{
			return analyzer.GetStatement();
		}

		/// <summary>
		/// Visits each entry of the statement's table sources in order; an entry that expands to
		/// several columns adds several descriptors.
		/// </summary>
		public TypedList<ExtendedDescriptor> CollectColumns()
		{
			ColumnResolver4.ColumnCollectingVisitor visitor = new ColumnResolver4.ColumnCollectingVisitor();
			ColumnList<ColumnBase> columns = this.GetStatement().GetTableSources();
			for (int i = 0; i < columns.C(); i++)
			{
				analyzer.Visit(columns.t(i), visitor);
			}
			return visitor.Columns;
		}

		/// <summary>
		/// Returns the first descriptor for a single column, or null. An unmatched column throws
		/// from Visit, because this visitor never sets the handled flag.
		/// </summary>
		public ExtendedDescriptor ResolveColumn(ColumnBase column)
		{
			ColumnResolver4.ColumnCollectingVisitor visitor = new ColumnResolver4.ColumnCollectingVisitor();
			analyzer.Visit(column, visitor);
			ExtendedDescriptor result;
			if (visitor.Columns.CountItems() <= 0)
			{
				result = null;
			}
			else
			{
				result = visitor.Columns.GetAt(0);
			}
			return result;
		}

		public ColumnResolver4(ColumnAnalyzer analyzer)
		{
			this.analyzer = analyzer;
		}

		/// <summary>
		/// Builds its own analyzer, so its column cache is not shared with any other analyzer.
		/// </summary>
		public ColumnResolver4(AdapterOptions options, IQueryNode statement)
		{
			analyzer = new ColumnAnalyzer(options, statement);
		}

		private ColumnAnalyzer analyzer;
		internal sealed class ColumnCollectingVisitor : ResolverBase
		{
			/// <summary>
			/// Each descriptor's index is the list count before adding, so indexes run 0, 1, 2 in
			/// visit order. The table name passed depends on the column kind, and a null name falls
			/// back in CreateDescriptor.
			/// </summary>
			public void VisitColumn(ColumnResolver4 resolver, QueryField table, ColumnBase column, ColumnMetadata metadata)
			{
				ExtendedDescriptor descriptor;
				if (column is ColumnProjection)
				{
					QueryField owner = column.bN();
					if (owner == null)
					{
						descriptor = CreateDescriptor(Columns.CountItems(), metadata, null, null);
					}
					else
					{
						descriptor = CreateDescriptor(Columns.CountItems(), metadata, table.GetAlias(), null);
					}
				}
				else if (column is ResultColumn)
				{
					string tableNameOrAlias = null;
					if (table != null)
					{
						// A table reached through a parent field is reported under the parent's
						// alias.
						tableNameOrAlias = ((table.GetParentField() != null) ? table.GetParentField().GetAlias() : table.GetAlias());
					}
					descriptor = CreateDescriptor(Columns.CountItems(), metadata, tableNameOrAlias, column.n());
				}
				else
				{
					descriptor = CreateDescriptor(Columns.CountItems(), metadata, null, column.n());
				}
				Columns.Add(descriptor);
			}

			public void HandleColumnError(ColumnResolver4 resolver, QueryField table, ColumnBase column, SinkException error, bool[] handled)
			{
			}

			/// <summary>
			/// A null tableName falls back to the metadata's schema name, and a null tableAlias to
			/// its display name.
			/// </summary>
			private ExtendedDescriptor CreateDescriptor(int index, ColumnMetadata metadata, string tableName, string tableAlias)
			{
				if (tableName == null)
				{
					tableName = metadata.GetSchemaName();
				}
				if (tableAlias == null)
				{
					tableAlias = metadata.GetDisplayName();
				}
				return new ExtendedDescriptor(index, metadata.GetName(), metadata.GetQualifier(), metadata.GetSchemaName(), tableName, metadata.GetDisplayName(), tableAlias, metadata.GetPrecision(), metadata.GetScale(), metadata.GetMaxLength(), metadata.GetFieldSize(), metadata.GetStoreIndex(), metadata.IsAutoIncrement(), metadata.IsReadOnly(), metadata.IsNullable(), metadata.IsUnique(), metadata.IsIndexed(), metadata.IsHidden(), metadata.IsComputed(), metadata.GetStoreTypeName(), metadata.GetCollationName(), NameValueHelper.FlattenDescriptor(metadata));
			}

			public readonly TypedList<ExtendedDescriptor> Columns = new TypedList<ExtendedDescriptor>();
		}
	}
}
