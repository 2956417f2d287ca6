/*
 * Resolves the columns of a SELECT statement: the select list, join conditions, statement
 * conditions, GROUP BY and ORDER BY expressions become trees of ChildNode objects, and each column
 * leaf is registered in a ColumnMap keyed by name and qualifier. BuildColumns runs the pass in a
 * fixed order: join chain, select list, the iP condition, grouping and ordering, the G condition,
 * then size limits. CreateColumn first rewrites a multi-table source list into a nested inner-join
 * chain. ApplyLayer merges the map of GetInner() with this resolver's map, checks grouping rules
 * and passes the per-table groups and the orderSeparate flag to the context. Registering a column
 * stores a derived copy that replaces the original in its tree, so callers collect the nodes again
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Microsoft.ReportingServices.DataProcessing;

using Microsoft.VisualBasic;

namespace DataProvider
{
	internal class SelectResolver : SourceNode<IDataSource>
	{
		/// <summary>
		/// Passed to every CorrelatedQuery, InFilter and ScalarFilter built here. Resolvers created
		/// for correlated subqueries get null.
		/// </summary>
		private ExecModelBase execModel;
		/// <summary>
		/// Every column leaf registered by this resolver, as derived copies. ClearChildren replaces
		/// it with an empty map, and ApplyLayer reads it.
		/// </summary>
		private SelectResolver.ColumnMap columnMap = new SelectResolver.ColumnMap();
		/// <summary>
		/// Set by ProcessGroupAndOrder when ORDER BY cannot be folded into GROUP BY, then passed to
		/// context.SetSources in ApplyLayer.
		/// </summary>
		private bool orderSeparate = false;

		internal SelectResolver(IDataSource dataSource, ExecModelBase model, CacheScope statement, SourceNode<IDataSource> parent) : base(dataSource, statement, parent)
		{
			TryClear();
			execModel = model;
		}

		public static bool IsLogicalOperator(string name)
		{
			// Compares the name through NameUtil.X against the ten AggregateFunction names.
			// BuildFunctionNode uses a true result to build an AggregateClause.
			bool result = NameUtil.X(name, AggregateFunction.AvgName) || NameUtil.X(name, AggregateFunction.CountName) || NameUtil.X(name, AggregateFunction.CountBigName) || NameUtil.X(name, AggregateFunction.MinName) || NameUtil.X(name, AggregateFunction.MaxName) || NameUtil.X(name, AggregateFunction.SumName) || NameUtil.X(name, AggregateFunction.VarName) || NameUtil.X(name, AggregateFunction.StdevName) || NameUtil.X(name, AggregateFunction.StdevpName) || NameUtil.X(name, AggregateFunction.VarpName);
			return result;
		}

		public static void ThrowDuplicateColumn(string column, TableRef table)
		{
			// The table part is added only when both the table and its f() value are non-null.
			// Otherwise the message names just the column.
			throw new System.Exception("Column '" + column + "' was specified multiple times" + (table == null || table.f() == null ? "" : " for '" + table.f() + "'"));
		}

		private static void ThrowStarNotAllowed(IColumnPredicate column)
		{
			// Climbs to the topmost node so the message can name the whole clause, not just the
			// star.
			INode root = ((column == null) ? null : column.GetParent());
			while (root != null && root.GetParent() != null)
			{
				root = root.GetParent();
			}
			throw new System.Exception("* cannot be put into clause " + root.GetFullLabel());
		}

		private static void ThrowUnknownColumn(IColumnPredicate column, System.Exception inner)
		{
			// A null column is reported as "..". The clause is named only when a parent chain
			// exists.
			string label = ((column == null) ? ".." : column.GetLabel());
			INode root = ((column == null) ? null : column.GetParent());
			while (root != null && root.GetParent() != null)
			{
				root = root.GetParent();
			}
			if (root != null)
			{
				// The lookup failure that caused this error is kept as the inner exception.
				throw new System.Exception("Unknown column name '" + label + "'in " + root.GetFullLabel(), inner);
			}
			throw new System.Exception("Unknown column name '" + label + "'", inner);
		}

		private static void ThrowNotInGroupBy(string expression, string clause)
		{
			TextBuilder message = new TextBuilder();
			message.tx("Column or expression '").tx(expression).tx("' is invalid in the ").tx(clause).tx(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
			throw new System.Exception(message.ToString());
		}

		private void MergeColumns(SelectResolver.ColumnMap outer, SelectResolver.ColumnMap inner, int layer)
		{
			// No map from GetInner() means there is nothing to merge into.
			if (outer == null)
			{
				return;
			}
			// Snapshot of the first map's nodes, taken before the loop below adds and removes
			// nodes in that map.
			ItemList<IColumnPredicate> outerNodes = new ItemList<IColumnPredicate>();
			foreach (SelectResolver.ColumnMap.ColumnEntry entry in outer.Values)
			{
				foreach (IColumnPredicate node in entry.GetNodes().u())
				{
					outerNodes.Add(node);
				}
			}
			foreach (IColumnPredicate node in outerNodes.u())
			{
				string label = node.GetLabel();
				string tableName = node.GetDefinition().A();
				// A star in the first map is replaced by one column per entry of the second map.
				// Numbering continues from the star's own rank, so the expanded columns keep its
				// position. For example, a star at rank 5 over entries x and y yields ranks 5 and
				// 6.
				if (label.Equals("*"))
				{
					int rank = node.GetRank();
					foreach (SelectResolver.ColumnMap.ColumnEntry entry in inner.Values)
					{
						// Two or more nodes with IsDistinct false under one key make the star
						// expansion ambiguous.
						if (entry.HasMultipleNonAggregates())
						{
							ThrowDuplicateColumn(node.GetLabel(), node.GetDefinition());
						}
						outer.RemoveNode(node);
						// Only the first node with IsDistinct false in each entry is copied into
						// the first map.
						foreach (IColumnPredicate innerNode in entry.GetNodes().u())
						{
							if (innerNode.IsDistinct())
							{
								continue;
							}
							outer.AddNode(innerNode.GetDepth(), rank++, innerNode);
							break;
						}
					}
				}
				else
				{
					// Named columns are matched by definition A() plus label. Every matching node
					// in the second map with IsDistinct false is assigned to this node.
					string key = tableName + "." + label;
					if (inner.ContainsKey(key))
					{
						SelectResolver.ColumnMap.ColumnEntry entry = inner.C(key);
						if (entry.HasMultipleNonAggregates())
						{
							ThrowDuplicateColumn(node.GetLabel(), node.GetDefinition());
						}
						foreach (IColumnPredicate innerNode in entry.GetNodes().u())
						{
							if (innerNode.IsDistinct())
							{
								continue;
							}
							node.Assign(innerNode);
						}
					}
				}
			}
			// Nodes with IsDistinct true in the second map are always added to the first map with
			// rank -1, so ComputeRank places them.
			foreach (SelectResolver.ColumnMap.ColumnEntry entry in inner.Values)
			{
				foreach (IColumnPredicate innerNode in entry.GetNodes().u())
				{
					if (!innerNode.IsDistinct())
					{
						continue;
					}
					outer.AddNode(innerNode.GetDepth(), -1, innerNode);
				}
			}
		}

		/// <summary>
		/// Rank -1 lets ComputeRank choose the rank. The column is stored at the current depth from
		/// CountDepth().
		/// </summary>
		private void AddColumnNode(IColumnPredicate node)
		{
			Assertions.Assert(!(node.GetDefinition() == null));
			// AddNode stores a derived copy and swaps it into the node's parent. The node passed
			// in is no longer the one in the tree.
			columnMap.AddNode(CountDepth(), -1, node);
		}

		/// <summary>
		/// Binds an unqualified column to a table and registers it. With no tables it throws. With
		/// several tables a star expands to every leaf table, and any other name that is not a
		/// pseudo-column is ambiguous. With exactly one table, or for a pseudo-column, it binds to
		/// the first table.
		/// </summary>
		protected void ExpandSelectItem(IColumnPredicate node, ItemList<TableRef> tables)
		{
			Assertions.Assert(!(node == null));
			Assertions.Assert(node.IsResolvable() || !NameUtil.C(node.GetLabel()));
			TableRef table = node.GetDefinition();
			if (table == null)
			{
				string label = node.GetLabel();
				if (tables.G() == 0)
				{
					ThrowUnknownColumn(node, null);
				}
				if (tables.G() > 1 && !node.IsPseudoColumn())
				{
					// Each table in the list adds one copy of the star per leaf from GetLeafNodes.
					// For example, tables A and B with no nested sources produce two star copies,
					// one bound to A and one to B.
					if (ColumnDefinitionBuilder.W(label, "*"))
					{
						foreach (TableRef source in tables.u())
						{
							ItemList<TableRef> leaves = GetLeafNodes(source);
							foreach (TableRef leaf in leaves.u())
							{
								IColumnPredicate copy = node.Derive(node.GetDepth(), node.GetContext());
								copy.SetDefinition(leaf);
								AddColumnNode(copy);
							}
						}
						return;
					}
					// Reaching here means several tables, no qualifier and no star, so the column
					// name is ambiguous.
					ThrowDuplicateColumn(label, null);
				}
				table = tables.iJ(0);
				node.SetDefinition(table);
			}
			AddColumnNode(node);
		}

		/// <summary>
		/// Walks a table reference down to its leaves. A table with B() true first collects the
		/// table joined through C().l(). A table with neither u() nor o() is a leaf. A table with
		/// u() is followed into u(). A table with only o() is added as it is and the walk stops.
		/// </summary>
		private static void CollectLeafNodes(ItemList<TableRef> result, TableRef table)
		{
			if (table.B())
			{
				CollectLeafNodes(result, table.C().l());
			}
			TableRef inner = table.u();
			SourceNode2 source = table.o();
			if (inner == null && source == null)
			{
				result.Add(table);
			}
			else
			{
				if (inner != null)
				{
					table = inner;
				}
				else
				{
					if (source != null)
					{
						result.Add(table);
						return;
					}
				}
				CollectLeafNodes(result, table);
			}
		}

		/// <summary>
		/// Returns just the table itself when u() is null. Otherwise it returns the leaves
		/// collected from u(), never including the outer reference.
		/// </summary>
		public static ItemList<TableRef> GetLeafNodes(TableRef table)
		{
			ItemList<TableRef> result = new ItemList<TableRef>();
			ItemList<TableRef> leaves;
			if (table.u() != null)
			{
				CollectLeafNodes(result, table.u());
			}
			else
			{
				result.Add(table);
			}
			leaves = result;
			return leaves;
		}

		/// <summary>
		/// Maps a column definition to a node. Function expressions become aggregate, DISTINCT,
		/// FunctionClause, scalar-function or composite nodes with their arguments as children.
		/// Definitions with an inner expression from iQ() are built from that expression using the
		/// definition's alias. SourceMapping becomes a ColumnTerm. Anything else throws.
		/// </summary>
		private ChildNode BuildFunctionNode(ColumnDefinition column, INode parent, bool inCondition, ItemList<TableRef> tables)
		{
			if (column is ColumnExpression2)
			{
				ColumnExpression2 function = (ColumnExpression2)column;
				ChildNode node = null;
				string name = function.A();
				if (name != null)
				{
					// Upper-cased once so the name comparisons below and the FindFunction lookup
					// see one spelling.
					name = name.ToUpper();
				}
				bool detached = false;
				if (IsLogicalOperator(name))
				{
					node = new AggregateClause(function, parent);
				}
				else
				{
					if (NameUtil.X(name, "DISTINCT"))
					{
						node = new DistinctOperator(function, parent);
					}
					else
					{
						if (NameUtil.X(name, FunctionClause.n))
						{
							node = new FunctionClause(name, parent);
						}
						else
						{
							IDataSource dataSource = GetOwner();
							IRowStatus definition = dataSource.FindFunction(name);
							// A function name that the data source cannot find fails this
							// assertion.
							Assertions.Assert(!(definition == null));
							if (definition != null && definition.IsRowDependent())
							{
								// The arguments are built once only to find which tables they
								// reference. Those nodes are discarded, and the arguments are
								// built again below as children of the scalar node.
								TypedHashtable<string, TableRef> referenced = new TypedHashtable<string, TableRef>();
								foreach (TableSource argument in function.j().K())
								{
									ChildNode argumentNode = BuildNode(argument, function.W(), null, null, inCondition, tables);
									CollectTables(argumentNode, referenced);
								}
								// A row-dependent function may touch at most one table. With none,
								// the scalar node gets a null source.
								if (referenced.ItemCount() > 1)
								{
									throw new System.Exception("Statement clause with server-side function is not supported: " + SqlDialect2.CreateDefault().BuildColumnReference(function));
								}
								TableRef source = null;
								foreach (TableRef value in referenced.ValueCollection())
								{
									source = value;
									break;
								}
								ChildNode scalar = new ScalarFunctionClause(function, parent, source);
								foreach (TableSource argument in function.j().K())
								{
									ChildNode argumentNode = BuildNode(argument, function.W(), null, null, inCondition, tables);
									scalar.ReplaceNode(null, argumentNode);
								}
								return scalar;
							}
							// A CompositeExpression stays tied to the parent when the parent is a
							// FunctionClause or has any of the listed flags. Otherwise a
							// CompositeCondition is built, and its arguments are built with no
							// parent and attached afterwards.
							bool keepParent = parent != null && (parent is FunctionClause || parent.IsDescending() || parent.IsDistinct() || parent.IsGrouped() || parent.HasOrderBy());
							if (keepParent)
							{
								node = new CompositeExpression(function, name, parent, definition);
							}
							else
							{
								node = new CompositeCondition(name, parent);
								detached = true;
							}
						}
					}
				}
				foreach (TableSource argument in function.j().K())
				{
					// Arguments of a detached CompositeCondition are built with a null parent.
					// ReplaceNode(null, ...) then attaches each one as a child.
					ChildNode argumentNode = BuildNode(argument, function.W(), (detached ? null : node), null, inCondition, tables);
					node.ReplaceNode(null, argumentNode);
				}
				return node;
			}
			TableSource inner = column.iQ();
			if (inner != null)
			{
				return BuildNode(inner, column.W(), parent, null, inCondition, tables);
			}
			if (column is SourceMapping)
			{
				return new ColumnTerm(column, parent, column.iJ());
			}
			throw new System.Exception("Not supported clause: " + column.A());
		}

		/// <summary>
		/// Walks the whole subtree depth-first and records the table of every column predicate.
		/// Names are upper-cased so that the same table in different case counts once. Null names
		/// are skipped, as are names for which ColumnDefinitionBuilder.W against
		/// QueryTerm.ConstantPrefix is true.
		/// </summary>
		private void CollectTables(INode node, TypedHashtable<string, TableRef> tables)
		{
			INode child;
			if (node.GetChildren() != null)
			{
				foreach (ChildNode item in node.GetChildren().u())
				{
					child = item;
					CollectTables(child, tables);
				}
			}
			if (node is IColumnPredicate)
			{
				TableRef table = ((IColumnPredicate)node).GetDefinition();
				if (table != null)
				{
					string name = table.M();
					if (name != null && !ColumnDefinitionBuilder.W(name, QueryTerm.ConstantPrefix))
					{
						tables.Replace(name.ToUpper(), table);
					}
				}
			}
		}

		/// <summary>
		/// Builds condition trees. Logical and binary expressions get two children through D and G,
		/// NOT gets one child, and an InnerJoin becomes a CorrelatedQuery over a separately bound
		/// subquery. Any other condition throws.
		/// </summary>
		private ChildNode BuildConditionNode(JoinBase condition, string alias, INode parent, JoinClause join, bool inCondition, ItemList<TableRef> tables)
		{
			if (condition is LogicalExpression)
			{
				LogicalCondition logical = new LogicalCondition((LogicalExpression) condition, parent, join, inCondition);
				logical.D(BuildNode(((LogicalExpression)condition).r(), null, (INode) logical, null, inCondition, tables));
				logical.G(BuildNode(((LogicalExpression)condition).B(), null, (INode) logical, null, inCondition, tables));
				return logical;
			}
			if (condition is BinaryExpression)
			{
				SqlCondition comparison = new SqlCondition((BinaryExpression) condition, parent, join, inCondition);
				TableSource left = ((BinaryExpression)condition).ih();
				TableSource right = ((BinaryExpression)condition).iZ();
				// A comparison missing one side gets a Boolean true constant on that side. If both
				// sides are null they stay null, and BuildNode turns each into a NULL constant.
				if (left == null && right != null)
				{
					left = new BindingExpression(ValueKind.Boolean, "true");
				}
				if (right == null && left != null)
				{
					right = new BindingExpression(ValueKind.Boolean, "true");
				}
				ChildNode leftNode = BuildNode(left, null, (INode) comparison, null, inCondition, tables);
				ChildNode rightNode = BuildNode(right, null, (INode) comparison, null, inCondition, tables);
				comparison.D(leftNode);
				comparison.G(rightNode);
				return comparison;
			}
			if (condition is NotExpression)
			{
				NotTerm negation = new NotTerm((NotExpression) condition, parent, join, inCondition);
				negation.ReplaceNode(null, BuildNode(((NotExpression)condition).l(), null, negation, join, inCondition, tables));
				return negation;
			}
			if (condition is InnerJoin)
			{
				SourceNode2 subquery = ((InnerJoin)condition).q();
				// The subquery gets its own resolver with a null exec model and no parent, bound
				// to a fresh SelectBuilder context. It is initialized before its schema accessor
				// is queried below.
				SelectResolver resolver = new SelectResolver(GetOwner(), null, subquery, null);
				ITreeContext context = new SelectBuilder();
				resolver.Bind(context);
				context.Initialize(null, null, null);
				ItemList<IColumnPredicate> columns = new ItemList<IColumnPredicate>();
				// For each table in the current list, the columns that the subquery's schema
				// accessor returns for that table's M() name are gathered and handed to the
				// CorrelatedQuery.
				foreach (TableRef table in tables.u())
				{
					ItemList<IColumnPredicate> matches = context.GetSchemaAccessor().dk(table.M());
					foreach (IColumnPredicate column in matches.u())
					{
						columns.Add(column);
					}
				}
				ColumnReference reference = new ColumnReference(subquery);
				ChildNode correlated = new CorrelatedQuery((SelectStatement) GetLayout(), reference, columns, alias, parent, execModel, GetOwner());
				return correlated;
			}
			throw new System.Exception("Expression is not supported by condition clause: " + condition.ToString());
		}

		private ChildNode BuildNode(TableSource expression, string alias, INode parent, JoinClause join, bool inCondition, ItemList<TableRef> tables)
		{
			// A missing expression becomes a NULL constant, so callers never receive a null node.
			if (expression == null)
			{
				expression = new BindingExpression(SqlValue.GetNull());
			}
			if (expression is ColumnDefinition)
			{
				return BuildFunctionNode((ColumnDefinition)expression, parent, inCondition, tables);
			}
			if (expression is JoinBase)
			{
				return BuildConditionNode((JoinBase)expression, alias, parent, join, inCondition, tables);
			}
			if (expression is BindingExpression)
			{
				return new ConstantColumnTerm((BindingExpression)expression, parent, alias);
			}
			if (expression is ColumnReference)
			{
				// A ColumnReference to anything other than a SelectStatement falls through the
				// checks below and reaches the exception.
				if (((ColumnReference)expression).A() is SelectStatement)
				{
					return BuildSubqueryNode((ColumnReference)expression, alias, parent);
				}
			}
			if (expression is InExpression)
			{
				return BuildInNode((InExpression)expression, alias, parent, join, inCondition, tables);
			}
			throw new System.Exception("Expression is not supported: " + expression.ToString());
		}

		private ChildNode BuildSubqueryNode(ColumnReference reference, string alias, INode parent)
		{
			// A subquery directly under a root SqlCondition becomes an InFilter. In any other
			// position it becomes a ScalarFilter.
			bool inComparison = parent != null && parent is SqlCondition && ((SqlCondition)parent).IsRootComparison();
			if (inComparison)
			{
				ChildNode filter = new InFilter(reference, alias, parent, execModel, GetOwner());
				return filter;
			}
			ChildNode scalar = new ScalarFilter(reference, alias, parent, execModel, GetOwner());
			return scalar;
		}

		private ChildNode BuildInNode(InExpression expression, string alias, INode parent, JoinClause join, bool inCondition, ItemList<TableRef> tables)
		{
			TableSource[] values = expression.D();
			// The IN list becomes one CompositeCondition named "IN", with each value as a child in
			// list order.
			ChildNode node = new CompositeCondition("IN", parent);
			foreach (TableSource value in values)
			{
				ChildNode valueNode = BuildNode(value, alias, node, join, inCondition, tables);
				node.ReplaceNode(null, valueNode);
			}
			ChildNode result = node;
			return result;
		}

		/// <summary>
		/// Returns every column leaf below the node, excluding CorrelatedQuery. When a select list
		/// is given, ordinals and aliases are replaced with the select item they name. The
		/// replacement is collected again without the select list, so an alias is resolved only
		/// once.
		/// </summary>
		protected ItemList<IColumnPredicate> CollectNodes(INode node, Collection<ColumnDefinition> selectList, JoinClause join, bool inCondition, ItemList<TableRef> tables)
		{
			ItemList<IColumnPredicate> result = new ItemList<IColumnPredicate>();
			if (node == null)
			{
				return result;
			}
			ItemList<ChildNode> children = node.GetChildren();
			if (children != null)
			{
				ChildNode[] items = children.M(typeof(ChildNode));
				foreach (ChildNode child in items)
				{
					result.D((System.Collections.Generic.ICollection<IColumnPredicate>) CollectNodes(child, selectList, join, inCondition, tables));
				}
			}
			if (node is IColumnPredicate && !(node is CorrelatedQuery))
			{
				IColumnPredicate column = (IColumnPredicate)node;
				int index = -1;
				// In ORDER BY a numeric qualifier such as "2" is a 1-based position in the select
				// list, so "2" picks the second item. Otherwise ORDER BY, GROUP BY and outer-joined
				// columns may name a select item by its alias.
				if (((INode)column).HasOrderBy())
				{
					// ParseOrdinal gives -1 for non-numeric text, so the index becomes -2 and the
					// alias lookup below runs. The text "0" gives index -1, which also falls
					// through.
					index = ParseOrdinal(column.GetQualifier()) - 1;
				}
				if (index < 0 && (((INode)column).HasOrderBy() || ((INode)column).IsGrouped() || ((INode)column).IsOuterJoined()))
				{
					index = FindSelectIndex(column, selectList);
				}
				if (index >= 0)
				{
					ColumnDefinition selected = (ColumnDefinition) selectList.X(index);
					INode owner = node.GetParent();
					// The select item is rebuilt as a fresh subtree under the column's parent and
					// takes the column's place in the tree.
					ChildNode replacement = BuildNode(selected, selected.W(), owner, join, inCondition, tables);
					if (owner != null)
					{
						owner.ReplaceNode(column, replacement);
					}
					return CollectNodes(replacement, null, join, inCondition, tables);
				}
				result.Add(column);
			}
			return result;
		}

		/// <summary>
		/// This and the following Do* methods forward to the overridable steps.
		/// </summary>
		private TableRef DoResolveAggregate(CacheScope statement, TableRef table)
		{
			TableRef result = ResolveAggregate(statement, table);
			return result;
		}

		private void DoProcessJoin(CacheScope statement, ItemList<TableRef> tables)
		{
			ProcessJoin(statement, tables);
		}

		private void DoProcessRows(CacheScope statement, ItemList<TableRef> tables)
		{
			ProcessRows(statement, tables);
		}

		private void DoApplyLimits(CacheScope statement, ITreeContext context)
		{
			ApplyLimits(statement, context);
		}

		/// <summary>
		/// Walks the join chain only when there is a starting table, because ExpandChain asserts
		/// exactly one.
		/// </summary>
		private void ExpandJoins(ItemList<TableRef> tables)
		{
			if (tables.G() > 0)
			{
				ExpandChain(tables);
			}
		}

		private void DoProcessSources(CacheScope statement, ItemList<TableRef> tables)
		{
			ProcessSources(statement.it(), tables);
		}

		/// <summary>
		/// Finds the position of the select item whose alias matches the column's qualifier. Only
		/// columns that are direct children of the clause root are matched. When both sides carry a
		/// non-empty table name, the first item whose table matches is returned and items with
		/// other tables are skipped. A second match that is not table-qualified throws a
		/// duplicate-column error.
		/// </summary>
		private int FindSelectIndex(IColumnPredicate column, Collection<ColumnDefinition> selectList)
		{
			if (selectList == null)
			{
				return -1;
			}
			// A column nested inside an expression, such as ORDER BY x + 1, is never replaced by a
			// select item.
			if (column.GetParent() != null && column.GetParent().GetParent() != null)
			{
				return -1;
			}
			string qualifier = column.GetQualifier();
			TableRef table = column.GetDefinition();
			string tableName = table == null ? null : table.M();
			int position = -1;
			int found = -1;
			foreach (ColumnDefinition item in selectList.K())
			{
				position++;
				if (NameUtil.X(qualifier, item.W()))
				{
					if (tableName != null)
					{
						TableRef itemTable = item.iJ();
						if (itemTable != null)
						{
							string itemTableName = itemTable.M();
							if (!NameUtil.C(itemTableName))
							{
								if (NameUtil.X(itemTableName, tableName))
								{
									return position;
								}
								continue;
							}
						}
					}
					if (found >= 0)
					{
						ThrowDuplicateColumn(qualifier, table);
					}
					found = position;
				}
			}
			int result = found;
			return result;
		}

		/// <summary>
		/// Builds ORDER BY and GROUP BY trees and registers their columns. It then tries to fold
		/// ORDER BY into GROUP BY, and sets orderSeparate when the ordering must be applied on its
		/// own.
		/// </summary>
		private void ProcessGroupAndOrder(Collection<TableSource> groupBy, Collection<FilterNode> orderBy, ItemList<TableRef> tables, Collection<ColumnDefinition> selectList)
		{
			if ((groupBy == null || groupBy.B() == 0) && (orderBy == null || orderBy.B() == 0))
			{
				return;
			}
			ItemList<IColumnPredicate> orderColumns = null;
			OrderingTerm orderTerm = null;
			TypedHashtable<INode, FilterNode> orderMap = null;
			orderSeparate = false;
			if (orderBy != null && orderBy.B() > 0)
			{
				// Maps each built ORDER BY node back to its source item. The map is handed to the
				// OrderingTerm.
				orderMap = new TypedHashtable<INode, FilterNode>();
				orderTerm = new OrderingTerm(null, orderBy);
				orderTerm.SetOrderMap(orderMap);
				foreach (FilterNode item in orderBy.K())
				{
					ChildNode node = BuildNode(item.B(), null, orderTerm, null, false, tables);
					orderTerm.ReplaceNode(null, node);
					orderMap.Replace((INode) node, item);
				}
				orderColumns = CollectNodes(orderTerm, selectList, null, false, tables);
				foreach (IColumnPredicate column in orderColumns.u())
				{
					ExpandSelectItem(column, tables);
				}
				// Collected again because ExpandSelectItem replaced each column in the tree with a
				// derived copy. These copies are the nodes the map now holds.
				orderColumns = CollectNodes(orderTerm, null, null, false, tables);
				foreach (IColumnPredicate column in orderColumns.u())
				{
					// One ordering column with IsDescending true means ORDER BY is kept separate,
					// and GROUP BY is then built without it.
					if (((INode)column).IsDescending())
					{
						orderSeparate = true;
						break;
					}
				}
			}
			ItemList<IColumnPredicate> groupColumns = null;
			OrderingTerm groupTerm = null;
			if (groupBy != null && groupBy.B() > 0)
			{
				groupTerm = new OrderingTerm(groupBy, orderSeparate ? null : orderBy);
				foreach (TableSource item in groupBy.K())
				{
					ChildNode node = BuildNode(item, null, groupTerm, null, false, tables);
					groupTerm.ReplaceNode(null, node);
				}
				groupColumns = CollectNodes(groupTerm, selectList, null, false, tables);
				foreach (IColumnPredicate column in groupColumns.u())
				{
					ExpandSelectItem(column, tables);
				}
				groupColumns = CollectNodes(groupTerm, null, null, false, tables);
			}
			// Folding runs only when both clauses exist and ORDER BY is not yet separate.
			if (!(orderSeparate || orderColumns == null || groupColumns == null))
			{
				ItemList<ChildNode> orderNodes = orderTerm.GetChildren();
				ItemList<ChildNode> groupNodes = groupTerm.GetChildren();
				// Each ORDER BY item, from last to first, must be equivalent to some GROUP BY
				// item. For example, GROUP BY a, b with ORDER BY b, a folds completely, while
				// ORDER BY b, c stops at c and sets orderSeparate. Items folded before a mismatch
				// stay folded.
				for (int i = orderNodes.G() - 1; i >= 0; i--)
				{
					ChildNode orderNode = orderNodes.iJ(i);
					bool matched = false;
					for (int j = 0; j < groupNodes.G(); j++)
					{
						ChildNode groupNode = groupNodes.iJ(j);
						if (orderNode.IsEquivalentTo(groupNode))
						{
							// A matched order item is relinked on the group side. Its columns
							// leave the column map, and the order item is removed so it is not
							// applied twice.
							groupTerm.Relink(groupNode);
							foreach (IColumnPredicate column in CollectNodes(orderNode, null, null, false, tables).u())
							{
								columnMap.RemoveNode(column);
							}
							orderTerm.RemoveOrderTerm(orderNode);
							matched = true;
							break;
						}
					}
					if (!matched)
					{
						orderSeparate = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Only all-digit text is parsed. Text too large for int makes TryParse fail and return 0.
		/// </summary>
		private int ParseOrdinal(string text)
		{
			int value;
			if (text == null || !System.Text.RegularExpressions.Regex.IsMatch(text, "^\\d+$"))
			{
				return -1;
			}
			value = -1;
			int.TryParse(text, out value);
			return value;
		}

		/// <summary>
		/// Builds one condition tree with no parent, then registers every column in it. Aliases and
		/// ordinals are substituted only when a select list is passed.
		/// </summary>
		private void ProcessCondition(JoinBase condition, ItemList<TableRef> tables, JoinClause join, bool inCondition, Collection<ColumnDefinition> selectList)
		{
			if (condition == null)
			{
				return;
			}
			INode root = BuildNode(condition, null, null, join, inCondition, tables);
			ItemList<IColumnPredicate> columns = CollectNodes(root, selectList, join, inCondition, tables);
			foreach (IColumnPredicate column in columns.u())
			{
				ExpandSelectItem(column, tables);
			}
		}

		/// <summary>
		/// Checks grouping rules over all registered columns. Each column is sorted by the
		/// top-level node containing it into grouped, ordered, plain or having sets. ORDER BY is
		/// checked against GROUP BY only when some column has IsDescending true or GROUP BY exists.
		/// The having set is always checked.
		/// </summary>
		private static void ValidateGroups(OrderedStore<string, IGroupNode> groups)
		{
			bool hasAggregate = false;
            TypedHashtable<ChildNode, ChildNode> grouped = new TypedHashtable<ChildNode, ChildNode>();
            TypedHashtable<ChildNode, ChildNode> ordered = new TypedHashtable<ChildNode, ChildNode>();
            TypedHashtable<ChildNode, ChildNode> plain = new TypedHashtable<ChildNode, ChildNode>();
            TypedHashtable<ChildNode, ChildNode> having = new TypedHashtable<ChildNode, ChildNode>();
			foreach (IGroupNode group in groups.Values)
			{
				foreach (IColumnPredicate column in group.AsList().u())
				{
					hasAggregate = hasAggregate || ((INode)column).IsDescending();
					// A star column may not have IsDistinct or IsGrouped true. Under a root node
					// with IsDescending true, it is allowed only when the root's eV() is true.
					if (NameUtil.X(column.GetLabel(), "*"))
					{
						if (column.IsDistinct() || ((INode)column).IsGrouped())
						{
							ThrowStarNotAllowed(column);
						}
						if (((INode)column).IsDescending())
						{
							INode root = (INode) column;
							while (root.GetParent() != null)
							{
								root = root.GetParent();
							}
							if (root.GetParent() == null && root.IsDescending() && ! ((AggregateInfo)root).eV())
							{
								ThrowStarNotAllowed(column);
							}
						}
					}
					if (((INode)column).IsGrouped())
					{
						if (((INode)column).IsDescending())
						{
							// A GROUP BY column with IsDescending true is rejected outright.
							throw new System.Exception("Cannot use an aggregate in GROUP BY clause");
						}
						AddRootNode(column, grouped);
					}
					else
					{
						if (((INode)column).HasOrderBy())
						{
							AddRootNode(column, ordered);
						}
						else
						{
							// Columns with IsResolvable true, or with IsDescending true, never
							// need grouping. Of the rest, only those with IsDistinct true and
							// IsOuterJoined true reach the having set.
							if (!((INode)column).IsDescending() && !column.IsResolvable())
							{
								if (!column.IsDistinct())
								{
									AddRootNode(column, plain);
								}
								else
								{
									if (((INode)column).IsOuterJoined())
									{
										AddRootNode(column, having);
									}
								}
							}
						}
					}
				}
			}
			if (hasAggregate || grouped.ItemCount() > 0)
			{
				ValidateClause(ordered, grouped, "ORDER BY");
			}
			ValidateClause(having, grouped, "HAVING");
		}

		/// <summary>
		/// Records the highest ChildNode that still has a parent, which is the child of the tree
		/// root containing the column. For example, ORDER BY f(x) records f, not x. Replace keeps a
		/// node that is reached twice from counting once.
		/// </summary>
		private static void AddRootNode(IColumnPredicate column, TypedHashtable<ChildNode, ChildNode> nodes)
		{
			ChildNode top = column;
			INode current = top;
			while (current is ChildNode && current.GetParent() != null)
			{
				top = (ChildNode) current;
				current = current.GetParent();
			}
			nodes.Replace(top, top);
		}

		/// <summary>
		/// Every recorded node must either have IsDescending true or be covered by GROUP BY. The
		/// first one that is neither throws, naming the node and the clause.
		/// </summary>
		private static void ValidateClause(TypedHashtable<ChildNode, ChildNode> nodes, TypedHashtable<ChildNode, ChildNode> grouped, string clause)
		{
			foreach (ChildNode node in nodes.KeyCollection())
			{
				if (node.IsDescending())
				{
					continue;
				}
				bool covered = IsCoveredByGroup(node, grouped);
				if (covered)
				{
					continue;
				}
				ThrowNotInGroupBy(node.GetFullLabel(), clause);
			}
		}

		/// <summary>
		/// A node is covered when it is equivalent to a GROUP BY item, or when all of its children
		/// are either resolvable or covered themselves. A node with a null child list and no
		/// equivalent is not covered. An empty child list counts as covered.
		/// </summary>
		private static bool IsCoveredByGroup(INode node, TypedHashtable<ChildNode, ChildNode> grouped)
		{
			foreach (ChildNode key in grouped.KeyCollection())
			{
				bool equal = node.IsEquivalentTo(key);
				if (equal)
				{
					return true;
				}
			}
			ItemList<ChildNode> children = node.GetChildren();
			if (children != null)
			{
				foreach (ChildNode child in children.u())
				{
					if (child.IsResolvable())
					{
						continue;
					}
					if (IsCoveredByGroup(child, grouped))
					{
						continue;
					}
					return false;
				}
				return true;
			}
			return false;
		}

		private OrderedStore<string, IGroupNode> GetGroups()
		{
			OrderedStore<string, IGroupNode> groups = columnMap.GetGroups();
			return groups;
		}

		protected override ItemList<TableRef> BuildColumns(ITreeContext context, CacheScope statement)
		{
			// Joined tables must be in the list before the select list is expanded, because star
			// expansion and ambiguity checks in ExpandSelectItem depend on the table count.
			ItemList<TableRef> tables = base.BuildColumns(context, statement);
			ExpandJoins(tables);
			DoProcessSources(statement, tables);
			ProcessCondition(statement.iP(), tables, null, false, null);
			DoProcessJoin(statement, tables);
			DoProcessRows(statement, tables);
			DoApplyLimits(statement, context);
			ItemList<TableRef> result = tables;
			return result;
		}

		protected override void ClearChildren(ItemList<INode2<IDataSource>> children)
		{
			base.ClearChildren(children);
			// The old map holds nodes from the cleared children, so a fresh one is needed.
			columnMap = new SelectResolver.ColumnMap();
		}

		protected override void ApplyLayer(int layer, ITreeContext context)
		{
			// GetInner()'s map is the first argument, so it receives the star expansions and
			// assignments. This resolver's map is the second argument.
			MergeColumns(GetInner() == null ? null : ((SelectResolver)GetInner()).columnMap, columnMap, layer);
			ValidateGroups(GetGroups());
			// The second GetGroups call returns the cached result, because ValidateGroups removes
			// nothing from the map.
			context.SetSources(GetGroups(), orderSeparate);
		}

		protected override TableRef CreateColumn(CacheScope statement)
		{
			TableRef table = base.CreateColumn(statement);
			TableRef result = DoResolveAggregate(statement, table);
			return result;
		}

		/// <summary>
		/// Each select item is built with its alias from W(), and every column leaf in it is
		/// registered.
		/// </summary>
		protected virtual void ProcessSources(Collection<ColumnDefinition> selectList, ItemList<TableRef> tables)
		{
			foreach (ColumnDefinition column in selectList.K())
			{
				ChildNode node = BuildNode(column, column.W(), null, null, false, tables);
				ItemList<IColumnPredicate> columns = CollectNodes(node, null, null, false, tables);
				foreach (IColumnPredicate item in columns.u())
				{
					ExpandSelectItem(item, tables);
				}
			}
		}

		protected virtual void ProcessJoin(CacheScope statement, ItemList<TableRef> tables)
		{
			SelectStatement select = (SelectStatement) statement;
			ProcessGroupAndOrder(select.dF(), select.ih(), tables, statement.it());
		}

		protected virtual void ProcessRows(CacheScope statement, ItemList<TableRef> tables)
		{
			SelectStatement select = (SelectStatement) statement;
			// This condition is resolved with inCondition true and the select list, so aliases and
			// ordinals in it map to select items.
			ProcessCondition(select.G(), tables, null, true, statement.it());
		}

		protected virtual void ApplyLimits(CacheScope statement, ITreeContext context)
		{
			SelectStatement select = (SelectStatement) statement;
			context.SetSizeLimit(select.N());
			context.SetSizeHint(select.M());
		}

		/// <summary>
		/// Follows the join chain from the single starting table. Each joined table is appended
		/// first, so each join condition is resolved against every table up to and including its
		/// own.
		/// </summary>
		protected virtual void ExpandChain(ItemList<TableRef> tables)
		{
			Assertions.Assert(tables.G() == 1);
			TableRef table = tables.iJ(0);
			JoinClause join = table.C();
			while (join != null)
			{
				table = join.l();
				tables.Add(table);
				ProcessCondition(join.v(), tables, join, false, null);
				join = table.C();
			}
		}

		/// <summary>
		/// When the first source has no join and there are several sources, the list is rebuilt as
		/// a right-nested inner-join chain. The statement condition from iP() is attached only to
		/// the innermost join. For example, sources A, B, C give A' joined to B', and B' joined to
		/// C with the condition. Otherwise the given table is returned unchanged.
		/// </summary>
		protected virtual TableRef ResolveAggregate(CacheScope statement, TableRef table)
		{
			SelectStatement select = (SelectStatement) statement;
			JoinBase condition = statement.iP();
			Collection<TableRef> sources = select.D();
			if (!(table.C() != null || sources.B() <= 1))
			{
				TableRef current = sources.X(sources.B() - 1);
				int index = sources.B() - 2;
				while (index >= 0)
				{
					JoinClause join = new JoinClause(JoinKind.Inner, current, condition);
					TableRef previous = sources.X(index);
					previous = new TableRef(previous.D(), previous.q(), previous.A(), previous.M(), join, null, previous.o(), null);
					current = previous;
					// After the first join takes the condition, every outer join in the chain gets
					// null.
					condition = null;
					index--;
				}
				table = current;
			}
			TableRef result = table;
			return result;
		}

		/// <summary>
		/// Case-insensitive store of column entries keyed by name + "." + qualifier. It also
		/// assigns ranks and builds the per-table groups used by ApplyLayer.
		/// </summary>
		public sealed class ColumnMap : OrderedStore<string, SelectResolver.ColumnMap.ColumnEntry>
		{
			private OrderedStore<string, IGroupNode> groupCache = null;
			/// <summary>
			/// Starts at -1, so the first automatic rank is 9999, the next 19999, and so on.
			/// </summary>
			private int nextRank = -1;

			public ColumnMap() : base(new CaseInsensitiveComparer())
			{
			}

			private int ComputeRank(int rank, ChildNode node)
			{
				int result;
				if (node != null)
				{
					// Columns with IsDistinct, IsGrouped or HasOrderBy true always get
					// int.MaxValue, whatever rank was requested.
					if (node.IsDistinct() || node.IsGrouped() || node.HasOrderBy())
					{
						result = int.MaxValue;
						return result;
					}
				}
				if (rank >= 0)
				{
					result = rank;
				}
				else
				{
					nextRank += 10000;
					result = nextRank;
				}
				return result;
			}

			private string MakeKey(string qualifier, string name)
			{
				string key = name + "." + qualifier;
				return key;
			}

			public void AddNode(int depth, int rank, IColumnPredicate node)
			{
				// Nodes with the same name and qualifier share one entry, for example x from two
				// tables that both have qualifier t.
				string key = MakeKey(node.GetQualifier(), node.GetName());
				SelectResolver.ColumnMap.ColumnEntry entry;
				if (ContainsKey(key))
				{
					entry = C(key);
				}
				else
				{
					entry = new SelectResolver.ColumnMap.ColumnEntry();
					H(key, entry);
				}
				entry.AttachNode(depth, ComputeRank(rank, node), node);
			}

			public void RemoveNode(IColumnPredicate node)
			{
				// The entry comes from the node's context, set by Derive in AttachNode. It
				// therefore works only for nodes this map registered, which the assertion checks.
				SelectResolver.ColumnMap.ColumnEntry entry = node.GetContext();
				string key = MakeKey(node.GetQualifier(), node.GetName());
				Assertions.AssertMessage(!(entry == null), "Associated node is not assigned");
				entry.GetNodes().Remove(node);
				bool empty = entry.GetNodes().G() == 0;
				if (empty)
				{
					Remove(key);
				}
				// Clears the group cache so the next GetGroups rebuilds it.
				groupCache = null;
			}

			/// <summary>
			/// Groups every registered node by its definition's f() name, case-insensitively, in
			/// map order. The result is cached until RemoveNode runs.
			/// </summary>
			public OrderedStore<string, IGroupNode> GetGroups()
			{
				OrderedStore<string, IGroupNode> groups;
				if (groupCache != null)
				{
					groups = groupCache;
				}
				else
				{
					groups = new OrderedStore<string, IGroupNode>(new CaseInsensitiveComparer());
					foreach (SelectResolver.ColumnMap.ColumnEntry entry in Values)
					{
						foreach (IColumnPredicate node in entry.GetNodes().u())
						{
							string table = node.GetDefinition().f();
							IGroupNode group;
							if (groups.ContainsKey(table))
							{
								group = groups.C(table);
							}
							else
							{
								group = new SelectResolver.NodeGroup();
								groups.H(table, group);
							}
							group.AddItem(node);
						}
					}
					groupCache = groups;
				}
				OrderedStore<string, IGroupNode> result = groups;
				return result;
			}

			/// <summary>
			/// Holds the derived nodes registered under one key.
			/// </summary>
			public sealed class ColumnEntry
			{
				private ItemList<IColumnPredicate> nodes = new ItemList<IColumnPredicate>();

				public ColumnEntry()
				{
				}

				public void AttachNode(int depth, int rank, IColumnPredicate node)
				{
					Assertions.Assert(!(node == null));
					INode parent = node.GetParent();
					// The stored node is a copy whose context is this entry. If the original has a
					// parent, the copy replaces it there, so the tree and the map hold the same
					// object.
					IColumnPredicate copy = node.Derive(depth, this);
					copy.SetRank(rank);
					bool detached = parent == null;
					if (! detached)
					{
						parent.ReplaceNode(node, copy);
					}
					nodes.Add(copy);
				}

				/// <summary>
				/// Counts nodes whose IsDistinct is false. True means two or more of them.
				/// </summary>
				public bool HasMultipleNonAggregates()
				{
					int count = 0;
					foreach (IColumnPredicate node in nodes.u())
					{
						bool distinct = node.IsDistinct();
						if (!distinct)
						{
							count++;
						}
					}

					bool multiple = count > 1;
					return multiple;
				}

				public ItemList<IColumnPredicate> GetNodes()
				{
					ItemList<IColumnPredicate> result = nodes;
					return result;
				}
			}
		}

		/// <summary>
		/// One table's registered columns. The ordinal starts at -1 until SetOrdinal changes it.
		/// AsList returns the group itself, not a copy.
		/// </summary>
		public sealed class NodeGroup : ItemList<IColumnPredicate>, IGroupNode
		{
			private int ordinal;

			public NodeGroup()
			{
				ordinal = -1;
			}

			public int GetOrdinal()
			{
				int result = ordinal;
				return result;
			}

			public void SetOrdinal(int value)
			{
				ordinal = value;
			}

			public ItemList<IColumnPredicate> AsList()
			{
				ItemList<IColumnPredicate> result = this;
				return result;
			}

			public void AddItem(IColumnPredicate item)
			{
				Add(item);
			}
		}
	}
}
