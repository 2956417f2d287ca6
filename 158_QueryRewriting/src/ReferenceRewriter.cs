/*
 * Rewrites an OrderItem by returning it unchanged or returning null. A NamedExpression is first
 * resolved through its alias against the current node's definition columns. When the collected
 * columns have j() of 1 and N(0) has a value, the node is replaced by that column's parent node;
 * otherwise the item is returned at once. Null is returned when the source has a hidden keyword
 * with j() of 1 and a constant N(0). Null is also returned when the node has a CQ-kind value.
 */
namespace QueryRewriting {
	internal sealed class ReferenceRewriter : BaseRewriter {
		private ReferenceRewriter.NameMatcher<NamedReference> matcher = new ReferenceRewriter.NameMatcher<NamedReference>();
		
		protected override OrderItem Rewrite(OrderItem a) {
			SchemaNode node;
			ColumnCollection<NamedReference> columns;
			SourceItem source;
			ColumnReference reference;
			ColumnCollection<NamedReference> sourceColumns;
			node = a.C();
			if ((node is NamedExpression)) {
				string alias = ((NamedExpression)(node)).GetAlias();
				matcher.SetName(alias);
				columns = (new ColumnCollection<NamedReference>());
				SqlHelpers.CopyMatching<NamedReference>(currentNode.GetDefinitionColumns(), columns, matcher);
				if (((columns.j() == 1) 
							&& columns.N(0).HasValue())) {
					node = columns.N(0).GetParentNode();
				}
				else {
					return a;
				}
			}
			source = null;
			if ((node is ColumnReference)) {
				source = ((ColumnReference)(node)).i();
			}
			else {
				if ((node is ExistsPredicate)) {
					reference = (ColumnReference)(((ExistsPredicate)(node)).GetParentNode());
					source = reference.i();
				}
			}
			if (((source != null) 
						&& SqlHelpers.IsHiddenName(source.GetKeyword()))) {
				sourceColumns = source.GetDefinitionColumns();
				if (((sourceColumns.j() == 1) 
							&& SqlHelpers.IsConstantExpression(sourceColumns.N(0)))) {
					return null;
				}
			}
			if ((node.HasValue() 
						&& node.GetSqlValue().r() == LiteralKind.CQ)) {
				return null;
			}
			return a;
		}

		/// <summary>
		/// SetName must run before each use, because the name is shared state. Any ComputedColumn
		/// matches whatever its alias. Matches returns 0 for a match and -1 otherwise.
		/// </summary>
		private sealed class NameMatcher<T> : IMatcher<T>
					where T : NamedReference {
			private string name;
			public void SetName(string a) {
				this.name = a;
			}

			public int Matches(T a) {
				if ((null == a)) {
					return -1;
				}
				if ((StringUtil.nk(this.name, a.GetAlias()) 
							|| (a is ComputedColumn))) {
					return 0;
				}
				return -1;
			}
		}
	}
}
