/*
 * Maps the clauses of a SQL statement to ColumnMetadata by handing each clause and a
 * MappingVisitor to a ColumnResolver's WriteColumns. The visitor turns each entry it receives into
 * metadata carrying a running ordinal. GetAll walks every clause of the root statement into one
 * shared visitor, so ordinals run on across clauses, while FindFirst walks a single clause and
 * returns only its first result, or null when nothing was produced. Errors reported to the visitor
 * are dropped.
 */
namespace Archiving
{
	internal sealed class ResourceMapper
	{
		private ColumnResolver resolver;

		public ResourceMapper(ColumnResolver resolver)
		{
			this.resolver = resolver;
		}

		public ResourceMapper(DbConnection2 connection, SqlStatement2 statement)
		{
			this.resolver = new ColumnResolver(connection, statement);
		}

		public SqlStatement2 GetRoot()
		{
			SqlStatement2 result = this.resolver.GetSource();
			return result;
		}

		public ItemList2<ColumnMetadata> GetAll()
		{
			BufferList<Clause> clauses = this.GetRoot().NQ();
			ResourceMapper.MappingVisitor visitor = new ResourceMapper.MappingVisitor();
			int i = 0;
			while (i < clauses.L())
			{
				this.resolver.WriteColumns(clauses.w(i), visitor);
				i++;
			}
			return visitor.results;
		}

		public ColumnMetadata FindFirst(Clause clause)
		{
			ResourceMapper.MappingVisitor visitor = new ResourceMapper.MappingVisitor();
			this.resolver.WriteColumns(clause, visitor);
			// A count of zero or less means the walk produced nothing for this clause, so null is
			// returned instead of reading item 0.
			bool isEmpty = visitor.results.GetLength() <= 0;
			ColumnMetadata result;
			if (isEmpty)
			{
				result = null;
			}
			else
			{
				ColumnMetadata first = visitor.results.GetItem(0);
				result = first;
			}
			return result;
		}

		/// <summary>
		/// Accumulates one ColumnMetadata per visited entry; results is never reset, so each walk
		/// needs a new instance for its ordinals to start at 0.
		/// </summary>
		internal sealed class MappingVisitor : IResourceVisitor
		{
			public readonly ItemList2<ColumnMetadata> results = new ItemList2<ColumnMetadata>();

			/// <summary>
			/// Ordinals follow the order of addition, so the first entry is 0. A placeholder with
			/// an owner takes its owner's name. A column expression prefers the alias of the table's
			/// parent.
			/// </summary>
			public void VisitEntry(ResourceMapper mapper, ObjectName table, Clause clause, ColumnDefinition column)
			{
				bool flag = clause is ArgumentPlaceholder;
				ColumnMetadata value;
				if (flag)
				{
					ObjectName owner = clause.NY();
					bool hasNoOwner = owner == null;
					if (hasNoOwner)
					{
						value = this.CreateMetadata(this.results.GetLength(), column, null, null);
					}
					else
					{
						value = this.CreateMetadata(this.results.GetLength(), column, owner.X(), null);
					}
				}
				else
				{
					bool flag2 = clause is ColumnExpression;
					if (flag2)
					{
						string text = null;
						bool flag3 = table != null;
						if (flag3)
						{
							text = ((table.K() == null) ? table.X() : table.K().X());
						}
						value = this.CreateMetadata(this.results.GetLength(), column, text, clause.U());
					}
					else
					{
						// Other clause kinds pass no table alias, so CreateMetadata falls back to
						// the column's table name, while the clause's U() value is still passed as
						// the column alias.
						value = this.CreateMetadata(this.results.GetLength(), column, null, clause.U());
					}
				}
				this.results.Add(value);
			}

			/// <summary>
			/// Ignores every error, so a clause that fails to resolve adds no entry and does not
			/// shift the ordinals of later entries.
			/// </summary>
			public void VisitError(ResourceMapper mapper, ObjectName table, Clause clause, LogException error, bool[] handled)
			{
			}

			/// <summary>
			/// A null alias falls back to the column's own table name or alias name. The original
			/// table and alias names are passed as well, so the metadata carries both the original
			/// and the effective values.
			/// </summary>
			private ColumnMetadata CreateMetadata(int ordinal, ColumnDefinition column, string tableAlias, string columnAlias)
			{
				bool noTableAlias = tableAlias == null;
				if (noTableAlias)
				{
					tableAlias = column.TableName();
				}
				bool noColumnAlias = columnAlias == null;
				if (noColumnAlias)
				{
					columnAlias = column.AliasName();
				}
				ColumnMetadata result = new ColumnMetadata(ordinal, column.Name(), column.TypeName(), column.TableName(), tableAlias, column.AliasName(), columnAlias, column.Precision(), column.Scale(), column.Length(), column.Digits(), column.Rank(), column.IsUnsigned(), column.IsAutoIncrement(), column.IsKey(), column.IsUnique(), column.IsHidden(), column.IsReadOnly(), column.IsExpression(), column.CollationName(), column.Remarks(), AttributeHelpers.PairsOf(column));
				return result;
			}
		}
	}
}
