/*
 * Rewrites bare column references in the OrderBy, GroupBy and Having stages into an expression
 * built from a matching select column. The constructor keeps only the select columns whose
 * HasOperation() is true. Rewrite compares each ColumnNode whose HC() is null against those kept
 * columns, matching its L() to their y(). It swaps in the first match and hands every non-column
 * node to the base rewriter.
 */
namespace DataProviderSettings
{
	internal sealed class ColumnAliasResolver : FilterRewriterBase
	{
		/// <summary>
		/// Stays null when no column has an operation, and Rewrite then returns every node
		/// untouched.
		/// </summary>
		private ColumnList<CommandNode> aliasedColumns;

		private readonly ColumnList<CommandNode> columns;

		public ColumnAliasResolver(ColumnList<CommandNode> columns)
		{
			this.columns = columns;
			using (var enumerator = this.columns.M())
			{
				while (enumerator.MoveNext())
				{
					CommandNode column = enumerator.get_Current();
					bool flag = column.HasOperation();
					if (flag)
					{
						flag = (this.aliasedColumns == null);
						if (flag)
						{
							this.aliasedColumns = new ColumnList<CommandNode>();
						}
						this.aliasedColumns.Add(column);
					}
				}
			}
		}

		protected override CommandNode Rewrite(CommandNode node)
		{
			CommandNode result;
			bool flag = this.aliasedColumns == null;
			if (flag)
			{
				result = node;
			}
			else
			{
				flag = (this.avx.L() || this.avx.T().V == ExecutionStage.None);
				if (!flag)
				{
					result = node;
				}
				else
				{
					// Outside these three avv values the node passes through, so select-list and
					// filter references are never rewritten here.
					flag = (this.avv == ExecutionStage.OrderBy || this.avv == ExecutionStage.GroupBy || this.avv == ExecutionStage.Having);
					if (!flag)
					{
						result = node;
					}
					else
					{
						flag = node is ColumnNode;
						if (flag)
						{
							// Only ColumnNodes with a null HC() are looked up, and the first
							// candidate in constructor order wins.
							flag = (node.HC() != null);
							if (flag)
							{
								result = node;
							}
							else
							{
								CommandNode match = null;
								using (var enumerator = this.aliasedColumns.M())
								{
									while (enumerator.MoveNext())
									{
										CommandNode candidate = enumerator.get_Current();
										flag = KeywordHelper.nF(candidate.y(), node.L());
										if (flag)
										{
											match = candidate;
											break;
										}
									}
								}
								flag = (match != null);
								if (flag)
								{
									// Example: with select columns [x, y] where only y has an
									// operation and y's y() equals the node's L(), the node
									// becomes QueryBuilder().q(y).G(). With no match it is
									// returned as it was.
									node = new QueryBuilder().q(match).G();
								}
								result = node;
							}
						}
						else
						{
							result = base.Rewrite(node);
						}
					}
				}
			}
			return result;
		}
	}
}
