/*
 * Walks a parsed SQL statement tree and rebuilds only the parts a subclass changes. Each Rewrite
 * overload recurses into the children and creates a new node only when a child reference differs,
 * so a caller detects a change by reference comparison. VisitNode dispatches on statement kind,
 * and the clause helpers write changed clauses back into the statement through its setters. Before
 * each clause, currentStage is set to name it. VisitNode saves and restores currentNode and
 * currentStage on stateStack, so a nested subquery leaves the outer state intact. A null result
 * from a condition or list-item rewrite deletes that element.
 */
using System;
namespace QueryEngine
{
	internal abstract class QueryTreeRewriter
	{
		/// <summary>
		/// The statement VisitNode is currently processing, readable by overrides that need the
		/// enclosing statement.
		/// </summary>
		protected DbObject currentNode;

		/// <summary>
		/// The clause being rewritten; each clause helper sets it, and VisitNode restores the outer
		/// value when a nested statement finishes.
		/// </summary>
		protected ExecutionMode currentStage = ExecutionMode.None;

		/// <summary>
		/// Holds the node and stage of each enclosing statement while a nested one is visited.
		/// </summary>
		protected FrameStack<TraversalFrame> stateStack = new FrameStack<TraversalFrame>();

		protected QueryTreeRewriter()
		{
		}

		/// <summary>
		/// Returns whether any clause of the wrapped statement was changed.
		/// </summary>
		public virtual bool VisitNode(CommandParameter command)
		{
			bool changed = VisitNode(command.GetStatement());
			return changed;
		}

		/// <summary>
		/// The base version leaves column definitions untouched.
		/// </summary>
		protected virtual ColumnDefinition Rewrite(ColumnDefinition column)
		{
			return column;
		}

		/// <summary>
		/// The span object is always returned as-is; its query is rewritten in place through
		/// VisitNode, so a change inside it does not show in the return value.
		/// </summary>
		protected virtual ColumnSpan Rewrite(ColumnSpan span)
		{
			ColumnSet query = span.GetQuery();
			VisitNode(query);
			return span;
		}

		/// <summary>
		/// An aggregate is rebuilt when any argument changes. Otherwise, an expression wrapping an
		/// inner expression is rebuilt as a ColumnExpression. Alias expressions are checked only
		/// when GetExpression returns null. For example, SUM(a) whose argument becomes b returns a
		/// new aggregate with the same name, alias and options.
		/// </summary>
		protected virtual Expression Rewrite(Expression expression)
		{
			if (expression is AggregateTerm)
			{
				AggregateTerm aggregate = (AggregateTerm)expression;
				NodeList<Expr> arguments = aggregate.GetArguments();
				NodeList<Expr> rewrittenArguments = new NodeList<Expr>();
				bool flag = false;
				// Every argument is rewritten and collected, even after a change is seen, so the
				// new list keeps the original order and length.
				using (IExpressionEnumerator<Expr> enumerator = arguments.GetItemEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Expr argument = enumerator.Current;
						Expr rewritten = Rewrite(argument);
						if (rewritten != argument)
						{
							flag = true;
						}
						rewrittenArguments.Add(rewritten);
					}
				}
				if (flag)
				{
					return new AggregateTerm(aggregate.GetName(), aggregate.GetAlias(), rewrittenArguments, aggregate.HasAlias(), aggregate.GetOptions());
				}
			}
			else if (expression.GetExpression() != null)
			{
				Expr inner = expression.GetExpression();
				Expr rewrittenInner = Rewrite(inner);
				if (inner != rewrittenInner)
				{
					// The rebuilt node carries only the original name and the new inner
					// expression.
					return new ColumnExpression(expression.GetName(), rewrittenInner);
				}
			}
			else if (expression is AliasExpr)
			{
				AliasExpr aliasExpr = (AliasExpr)expression;
				Expr inner = aliasExpr.GetInner();
				Expr rewrittenInner = Rewrite(inner);
				if (inner != rewrittenInner)
				{
					if (aliasExpr.HasAlias())
					{
						return new AliasExpr(aliasExpr.GetAlias(), (BinaryExpr)rewrittenInner);
					}
					return new AliasExpr((BinaryExpr)rewrittenInner);
				}
			}
			return expression;
		}

		/// <summary>
		/// Rewrites the required and the optional arguments with one shared flag, so a change in
		/// either list rebuilds the options; a null optional list stays null.
		/// </summary>
		protected virtual ReferenceOptions Rewrite(ReferenceOptions options)
		{
			NodeList<Expr> arguments = options.GetArguments();
			NodeList<Expr> rewrittenArguments = new NodeList<Expr>();
			bool flag = false;
			using (IExpressionEnumerator<Expr> enumerator = arguments.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Expr argument = enumerator.Current;
					Expr rewritten = Rewrite(argument);
					if (rewritten != argument)
					{
						flag = true;
					}
					rewrittenArguments.Add(rewritten);
				}
			}
			NodeList<Expr> rewrittenOptional = null;
			if (options.GetOptionalArguments() != null)
			{
				NodeList<Expr> optional = options.GetOptionalArguments();
				rewrittenOptional = new NodeList<Expr>();
				using (IExpressionEnumerator<Expr> enumerator2 = optional.GetItemEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Expr argument = enumerator2.Current;
						Expr rewritten = Rewrite(argument);
						if (rewritten != argument)
						{
							flag = true;
						}
						rewrittenOptional.Add(rewritten);
					}
				}
			}
			if (flag)
			{
				return new ReferenceOptions(options.GetName(), options.GetSchema(), rewrittenArguments, rewrittenOptional);
			}
			return options;
		}

		/// <summary>
		/// Null passes through. A derived-table query is rewritten in place. Then the chained next
		/// table, the join and the options are rewritten in that order. Each change builds a new
		/// TableInfo from the latest copy, so earlier replacements are kept.
		/// </summary>
		protected virtual TableInfo Rewrite(TableInfo table)
		{
			if (table == null)
			{
				return table;
			}
			if (table.HasQuery())
			{
				DbObject query = (DbObject)table.GetQuery();
				VisitNode(query);
			}
			if (table.HasNextTable())
			{
				TableInfo next = table.GetNextTable();
				TableInfo rewrittenNext = Rewrite(next);
				if (next != rewrittenNext)
				{
					table = new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), rewrittenNext, table.GetQuery(), table.GetOptions(), table.GetHints(), table.GetFlags());
				}
			}
			if (table.HasJoin())
			{
				ProjectionItem join = table.GetJoin();
				ProjectionItem rewrittenJoin = Rewrite(join);
				if (join != rewrittenJoin)
				{
					table = new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), rewrittenJoin, table.GetNextTable(), table.GetQuery(), table.GetOptions(), table.GetHints(), table.GetFlags());
				}
			}
			if (table.GetOptions() != null)
			{
				ReferenceOptions options = table.GetOptions();
				ReferenceOptions rewrittenOptions = Rewrite(options);
				if (options != rewrittenOptions)
				{
					table = new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNextTable(), table.GetQuery(), rewrittenOptions, table.GetHints(), table.GetFlags());
				}
			}
			return table;
		}

		/// <summary>
		/// Rewrites both the join condition and the joined table. A new join item keeping the join
		/// type, options and USING list is built if either reference changed.
		/// </summary>
		protected virtual ProjectionItem Rewrite(ProjectionItem join)
		{
			CaptureFilter condition = join.GetCondition();
			CaptureFilter rewrittenCondition = Rewrite(condition);
			TableInfo table = join.GetTable();
			TableInfo rewrittenTable = Rewrite(table);
			if (condition != rewrittenCondition || table != rewrittenTable)
			{
				return new ProjectionItem(join.GetJoinType(), rewrittenTable, rewrittenCondition, join.GetOptions(), join.GetUsing());
			}
			return join;
		}

		/// <summary>
		/// Expression and CaptureFilter nodes go to their own overloads. Binary and list nodes are
		/// rebuilt only when a child changed, and a subquery expression only when its operand
		/// changed. A grouping node's query is rewritten in place and the node itself is returned.
		/// </summary>
		protected virtual Expr Rewrite(Expr expr)
		{
			if (expr is Expression)
			{
				return Rewrite((Expression)expr);
			}
			if (expr is CaptureFilter)
			{
				return Rewrite((CaptureFilter)expr);
			}
			if (expr is BinaryExpr)
			{
				BinaryExpr binary = (BinaryExpr)expr;
				Expr left = Rewrite(binary.GetLeft());
				Expr right = Rewrite(binary.GetRight());
				if (left != binary.GetLeft() || right != binary.GetRight())
				{
					return new BinaryExpr(binary.GetOperator(), left, right);
				}
			}
			else
			{
				if (expr is ExprList)
				{
					ExprList list = (ExprList)expr;
					// The new array keeps the old length, and null results are stored in it rather
					// than dropped, unlike in the NodeList overload.
					Expr[] array = new Expr[list.GetItems().Length];
					int num = 0;
					bool flag = false;
					Expr[] items = list.GetItems();
					foreach (Expr item in items)
					{
						Expr rewritten = Rewrite(item);
						if (rewritten != item)
						{
							flag = true;
						}
						array[num++] = rewritten;
					}
					if (flag)
					{
						return new ExprList(array);
					}
				}
				else if (expr is SubqueryExpr)
				{
					SubqueryExpr subquery = (SubqueryExpr)expr;
					Expr operand = subquery.GetOperand();
					Expr rewrittenOperand = Rewrite(operand);
					if (operand != rewrittenOperand)
					{
						return new SubqueryExpr(subquery.GetName(), rewrittenOperand, subquery.GetOptions(), subquery.GetAlias());
					}
				}
				else if (expr is GroupingNode)
				{
					VisitNode((DbObject)((GroupingNode)expr).GetQuery());
				}
			}
			return expr;
		}

		/// <summary>
		/// Null items pass through; a changed sort expression yields a new item keeping direction,
		/// null ordering and collation.
		/// </summary>
		protected virtual OrderItem Rewrite(OrderItem item)
		{
			if (null == item)
			{
				return item;
			}
			Expr expression = item.GetExpression();
			Expr rewritten = Rewrite(expression);
			if (expression != rewritten)
			{
				return new OrderItem(rewritten, item.IsDescending(), item.GetNullOrdering(), item.GetCollation());
			}
			return item;
		}

		/// <summary>
		/// Conditions may be deleted by returning null. For a binary node, a null side collapses
		/// the node to the other side when that side is a condition, and to null otherwise. For
		/// example, if the left of (x = 1 AND y = 2) is removed, the result is y = 2. A NOT whose
		/// operand is removed is removed too.
		/// </summary>
		protected virtual CaptureFilter Rewrite(CaptureFilter condition)
		{
			if (condition is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)condition;
				Expr left = Rewrite(binary.GetLeft());
				Expr right = Rewrite(binary.GetRight());
				// Both sides are rewritten before the null checks, so the right side is visited
				// even when the left was removed.
				if (left == null)
				{
					if (right is CaptureFilter)
					{
						return (CaptureFilter)right;
					}
					return null;
				}
				if (right == null)
				{
					if (left is CaptureFilter)
					{
						return (CaptureFilter)left;
					}
					return null;
				}
				if (left != binary.GetLeft() || right != binary.GetRight())
				{
					return new BinaryNode(left, binary.GetOperator(), right);
				}
			}
			else if (condition is NotExpr)
			{
				NotExpr not = (NotExpr)condition;
				Expr operand = Rewrite(not.GetOperand());
				if (operand == null)
				{
					return null;
				}
				if (operand != not.GetOperand())
				{
					return new NotExpr(operand);
				}
			}
			else if (condition is CastNode2)
			{
				// CastNode2 and comparison nodes throw when a required operand would become null.
				CastNode2 inCondition = (CastNode2)condition;
				Expr left = Rewrite(inCondition.GetLeft());
				if (left == null)
				{
					throw new Exception(ExceptionFactory3.Format("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
				}
				// The subquery is rewritten in place, and a change there still forces a new node
				// so the caller sees the condition as changed.
				bool flag = VisitNode((DbObject)inCondition.GetQuery());
				if (flag || left != inCondition.GetLeft())
				{
					return new CastNode2(left, inCondition.GetQuery(), inCondition.IsNegated(), inCondition.GetOperator());
				}
			}
			else if (condition is LiteralNode)
			{
				LiteralNode exists = (LiteralNode)condition;
				// The query is rewritten in place; a new node wrapping the same query only signals
				// the change to the caller.
				if (VisitNode((DbObject)exists.GetQuery()))
				{
					return new LiteralNode(exists.GetQuery());
				}
			}
			else if (condition is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode)condition;
				// Verbatim comparisons are returned untouched, so their operands are never
				// visited; Dropped comparisons are deleted.
				if (comparison.GetOperator() == CompareOp.Verbatim)
				{
					return condition;
				}
				if (comparison.GetOperator() == CompareOp.Dropped)
				{
					return null;
				}
				Expr left = Rewrite(comparison.GetLeft());
				// A comparison with no right operand rewrites only its left side.
				if (comparison.GetRight() == null)
				{
					if (left == null)
					{
						throw new Exception(ExceptionFactory3.Format("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
					}
					if (left != comparison.GetLeft())
					{
						return new ComparisonNode(left, comparison.GetOperator(), comparison.IsNegated(), null, comparison.GetEscape());
					}
				}
				else
				{
					Expr right = Rewrite(comparison.GetRight());
					// The escape is rewritten too, but it may become null without error.
					Expr escape = Rewrite(comparison.GetEscape());
					if (left == null || right == null)
					{
						throw new Exception(ExceptionFactory3.Format("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
					}
					if (left != comparison.GetLeft() || right != comparison.GetRight() || escape != comparison.GetEscape())
					{
						return new ComparisonNode(left, comparison.GetOperator(), comparison.IsNegated(), right, escape);
					}
				}
			}
			return condition;
		}

		/// <summary>
		/// Items go through RewriteAny, and null results are left out of the new list. The original
		/// list instance is returned when nothing changed, which is how callers detect a change.
		/// For example, [a, b, c] where b becomes null returns a new list [a, c].
		/// </summary>
		protected virtual NodeList<S> Rewrite<S>(NodeList<S> list) where S : class
		{
			NodeList<S> rewrittenList = new NodeList<S>();
			bool flag = false;
			using (IExpressionEnumerator<S> enumerator = list.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					S item = enumerator.Current;
					S rewritten = RewriteAny<S>(item);
					if (item != rewritten)
					{
						flag = true;
					}
					if (rewritten != null)
					{
						rewrittenList.Add(rewritten);
					}
				}
			}
			return flag ? rewrittenList : list;
		}

		/// <summary>
		/// For select-style statements, rewrites the select list, tables, WHERE, GROUP BY, HAVING
		/// and unions in that order, writing each changed clause back. Combined statements visit
		/// both their sides instead. Both kinds then rewrite ORDER BY, limit and offset.
		/// </summary>
		private bool RewriteQuery(ColumnSet query)
		{
			bool flag = false;
			if (query is JoinStatement)
			{
				JoinStatement select = (JoinStatement)query;
				if (RewriteSelectList(query))
				{
					flag = true;
				}
				if (RewriteColumns(query))
				{
					flag = true;
				}
				if (RewriteWhere(query))
				{
					flag = true;
				}
				// Set before each clause so overrides can tell which clause an expression came
				// from.
				currentStage = ExecutionMode.GroupBy;
				NodeList<Expr> groupBy = Rewrite(select.GetGroupBy());
				if (groupBy != select.GetGroupBy())
				{
					// Keeps the existing rollup flag when replacing the grouping list.
					select.SetGroupBy(groupBy, select.IsRollup());
					flag = true;
				}
				currentStage = ExecutionMode.Having;
				CaptureFilter having = Rewrite(select.GetHaving());
				if (having != select.GetHaving())
				{
					select.SetHaving(having);
					flag = true;
				}
				if (select.GetUnions() != null)
				{
					currentStage = ExecutionMode.Unions;
					NodeList<ColumnSpan> unions = Rewrite(select.GetUnions());
					if (unions != select.GetUnions())
					{
						select.SetUnions(unions);
						flag = true;
					}
				}
			}
			else if (query is IAliasedSource)
			{
				IAliasedSource combined = (IAliasedSource)query;
				ColumnSet left = combined.GetLeft();
				ColumnSet right = combined.GetRight();
				// Both sides are visited into separate flags, so the right side is still rewritten
				// when the left already changed.
				bool flag2 = VisitNode(left);
				bool flag3 = VisitNode(right);
				if (flag2 || flag3)
				{
					flag = true;
				}
			}
			currentStage = ExecutionMode.OrderBy;
			NodeList<OrderItem> orderBy = Rewrite(query.GetOrderBy());
			if (orderBy != query.GetOrderBy())
			{
				query.SetOrderBy(orderBy);
				flag = true;
			}
			// Limit and offset are optional, and null ones are not passed to Rewrite.
			if (query.GetLimit() != null)
			{
				Expr limit = Rewrite(query.GetLimit());
				if (limit != query.GetLimit())
				{
					query.SetLimit(limit);
					flag = true;
				}
			}
			if (query.GetOffset() != null)
			{
				Expr offset = Rewrite(query.GetOffset());
				if (offset != query.GetOffset())
				{
					query.SetOffset(offset);
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Handles every statement that is neither a query nor one of the reference kinds. It
		/// rewrites the select list, VALUES rows for InsertSelect nodes, the target table, WHERE
		/// and then any nested query, and reports whether any of these changed.
		/// </summary>
		protected virtual bool RewriteSource(DbObject node)
		{
			bool flag = false;
			if (RewriteSelectList(node))
			{
				flag = true;
			}
			if (node is InsertSelect)
			{
				NodeList<Expression> columns = node.GetColumns();
				// VALUES rows are rewritten whether or not the insert has an explicit column list.
				if (RewriteValues((InsertSelect)node))
				{
					flag = true;
				}
			}
			if (RewriteColumns(node))
			{
				flag = true;
			}
			if (RewriteWhere(node))
			{
				flag = true;
			}
			if (RewriteNestedStatement(node))
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// For TableIdentifier and ColumnAlteration nodes, rewrites the table and then either the
		/// column definitions or the alteration's table. DropStatement and IndexStatement nodes
		/// also reach this method but get false here.
		/// </summary>
		protected virtual bool RewriteReference(DbObject node)
		{
			bool result = false;
			if (node is TableIdentifier)
			{
				if (RewriteColumns(node))
				{
					result = true;
				}
				TableIdentifier create = (TableIdentifier)node;
				NodeList<ColumnDefinition> definitions = create.GetColumnDefinitions();
				NodeList<ColumnDefinition> rewrittenDefinitions = Rewrite(definitions);
				if (rewrittenDefinitions != definitions)
				{
					create.SetColumnDefinitions(rewrittenDefinitions);
					result = true;
				}
			}
			else if (node is ColumnAlteration)
			{
				if (RewriteColumns(node))
				{
					result = true;
				}
				ColumnAlteration alter = (ColumnAlteration)node;
				ColumnChange change = alter.GetChange();
				// A SourceExpression change carries a table reference; any other change carries
				// column definitions.
				if (change is SourceExpression)
				{
					SourceExpression source = (SourceExpression)change;
					TableInfo table = source.GetTable();
					TableInfo rewrittenTable = Rewrite(table);
					if (rewrittenTable != table)
					{
						// The change object is updated in place, not replaced.
						source.SetTable(rewrittenTable);
						result = true;
					}
				}
				else
				{
					NodeList<ColumnDefinition> definitions = change.GetColumnDefinitions();
					NodeList<ColumnDefinition> rewrittenDefinitions = Rewrite(definitions);
					if (rewrittenDefinitions != definitions)
					{
						change.SetColumnDefinitions(rewrittenDefinitions);
						result = true;
					}
				}
			}
			return result;
		}

		private bool RewriteSelectList(DbObject node)
		{
			bool result = false;
			currentStage = ExecutionMode.Columns;
			NodeList<Expression> columns = node.GetColumns();
			NodeList<Expression> rewrittenColumns = Rewrite(columns);
			if (rewrittenColumns != columns)
			{
				node.SetColumns(rewrittenColumns);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Rewrites each VALUES cell in place. When a changed cell was a BoolConstant found in the
		/// parameter list, that entry is replaced by the rewritten constant, or removed if the cell
		/// is no longer one. For example, a cell at parameter index 2 that becomes a column
		/// reference removes parameters[2].
		/// </summary>
		private bool RewriteValues(InsertSelect insert)
		{
			bool result = false;
			currentStage = ExecutionMode.Values;
			NodeList<BoolConstant> parameters = insert.GetParameters();
			NodeList<Expr[]> rows = insert.GetRows();
			if (rows != null)
			{
				for (int i = 0; i < rows.GetCount(); i++)
				{
					Expr[] row = rows.GetAt(i);
					for (int j = 0; j < row.Length; j++)
					{
						Expr value = row[j];
						Expr rewritten = Rewrite(value);
						if (value != rewritten)
						{
							result = true;
							if (parameters != null && value is BoolConstant)
							{
								int num = parameters.IndexOf((BoolConstant)value);
								if (num > -1)
								{
									if (rewritten is BoolConstant)
									{
										parameters.SetAt(num, (BoolConstant)rewritten);
									}
									else
									{
										parameters.RemoveAt(num);
									}
								}
							}
							// Row arrays are changed in place, and SetRows then stores the same
							// list back.
							row[j] = rewritten;
						}
					}
				}
				if (result)
				{
					insert.SetRows(rows);
				}
			}
			return result;
		}

		private bool RewriteWhere(DbObject node)
		{
			bool result = false;
			currentStage = ExecutionMode.Where;
			CaptureFilter where = Rewrite(node.GetWhere());
			if (where != node.GetWhere())
			{
				node.SetWhere(where);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Select-style nodes rewrite their whole table list; other nodes rewrite their single
		/// target table only when one is present.
		/// </summary>
		protected bool RewriteColumns(DbObject node)
		{
			bool result = false;
			currentStage = ExecutionMode.Tables;
			if (node is JoinStatement)
			{
				JoinStatement select = (JoinStatement)node;
				NodeList<TableInfo> tables = Rewrite(select.GetTables());
				if (tables != select.GetTables())
				{
					select.SetTables(tables);
					result = true;
				}
			}
			else if (node.GetTable() != null)
			{
				TableInfo table = Rewrite(node.GetTable());
				if (table != node.GetTable())
				{
					node.SetTable(table);
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Visits the query of the first matching statement kind that has one, and returns whether
		/// that nested query changed.
		/// </summary>
		private bool RewriteNestedStatement(DbObject node)
		{
			currentStage = ExecutionMode.Source;
			if (node is UnaryExpression && ((UnaryExpression)node).GetQuery() != null)
			{
				return VisitNode((DbObject)((UnaryExpression)node).GetQuery());
			}
			if (node is DeleteStatement2 && ((DeleteStatement2)node).GetQuery() != null)
			{
				return VisitNode((DbObject)((DeleteStatement2)node).GetQuery());
			}
			if (node is DeleteSelect && ((DeleteSelect)node).GetQuery() != null)
			{
				return VisitNode((DbObject)((DeleteSelect)node).GetQuery());
			}
			return false;
		}

		/// <summary>
		/// Saves the outer node and stage, dispatches on node kind, then restores both, so
		/// recursion into subqueries leaves the caller's state as it was.
		/// </summary>
		protected virtual bool VisitNode(DbObject node)
		{
			bool result = false;
			stateStack.Push(new TraversalFrame(currentNode, currentStage));
			currentNode = node;
			if (node is ColumnSet)
			{
				result = RewriteQuery((ColumnSet)node);
			}
			else if (node is TableIdentifier || node is ColumnAlteration || node is DropStatement || node is IndexStatement)
			{
				result = RewriteReference(node);
			}
			else
			{
				result = RewriteSource(node);
			}
			TraversalFrame frame = stateStack.Pop();
			currentStage = frame.Stage;
			currentNode = frame.Node;
			return result;
		}

		/// <summary>
		/// Routes an item to the typed overload that matches its runtime type. An item that is both
		/// an Expression and an Expr takes the Expression overload, because that test comes first.
		/// Items of other types pass through unchanged.
		/// </summary>
		protected T RewriteAny<T>(T item) where T : class
		{
			if (item is Expression)
			{
				return (T)(object)Rewrite((Expression)(object)item);
			}
			if (item is TableInfo)
			{
				return (T)(object)Rewrite((TableInfo)(object)item);
			}
			if (item is Expr)
			{
				return (T)(object)Rewrite((Expr)(object)item);
			}
			if (item is OrderItem)
			{
				return (T)(object)Rewrite((OrderItem)(object)item);
			}
			if (item is ColumnDefinition)
			{
				return (T)(object)Rewrite((ColumnDefinition)(object)item);
			}
			if (item is ColumnSpan)
			{
				return (T)(object)Rewrite((ColumnSpan)(object)item);
			}
			return item;
		}
	}
}
