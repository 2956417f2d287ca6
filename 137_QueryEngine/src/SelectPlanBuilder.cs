/*
 * Turns a parsed SELECT statement into expression trees and assigns every column reference in them
 * to a source table. ResolveStatement runs the steps in a fixed order: join conditions first,
 * which grow the table list, then the select list, WHERE, GROUP BY with ORDER BY, HAVING, limits
 * and cross-apply sources. Each resolved column is registered in a ColumnMap keyed by table and
 * name, which swaps a weighted copy into the tree in place of the original. FinishResolution then
 * merges this map into the parent builder's map, expanding "*" there. It checks the grouping rules
 * and hands the per-table column groups and the separate-ordering flag to the document model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

namespace QueryEngine
{
/// <summary>
/// Subclasses can override the protected virtual Read*, Resolve*, CopyLimits, ExpandPivotColumns
/// and ApplyOrdering members; the defaults cast the statement to JoinStatement.
/// </summary>
internal class SelectPlanBuilder : SelectBuilderBase<IQueryContext>
{
	/// <summary>
	/// Holds every column registered for this statement, case-insensitively keyed by table and
	/// name; ResetState replaces it, and BuildOrdering removes columns of ORDER BY terms that
	/// duplicate GROUP BY terms.
	/// </summary>
	private SelectPlanBuilder.ColumnMap columns = new SelectPlanBuilder.ColumnMap();

	/// <summary>
	/// Passed on to every subquery node and nested builder created here.
	/// </summary>
	private BuildContext buildContext;

	/// <summary>
	/// Result of BuildOrdering for the statement's own GROUP BY and ORDER BY; FinishResolution
	/// forwards it to model.SetMap.
	/// </summary>
	private bool separateOrdering = false;

	/// <summary>
	/// Upper-cased names consulted by IsKeyword.
	/// </summary>
	private static HashSet<string> aggregateFunctions;

	/// <summary>
	/// Upper-cased names consulted by IsAggregateFunction; BuildTerm accepts an OVER window only
	/// for names found here.
	/// </summary>
	private static HashSet<string> windowedFunctions;

	/// <summary>
	/// Entries are upper-cased so that lookups, which upper-case their argument too, ignore case;
	/// the two sets share most names, and each also holds names the other lacks.
	/// </summary>
	static SelectPlanBuilder()
	{
		aggregateFunctions = new HashSet<string>();
		windowedFunctions = new HashSet<string>();

		// Built-in aggregate functions
		aggregateFunctions.Add(CountFunctionName.S.ToUpper());
		aggregateFunctions.Add(CountFunctionName.i.ToUpper());
		aggregateFunctions.Add(CountFunctionName.t.ToUpper());
		aggregateFunctions.Add(CountFunctionName.V.ToUpper());
		aggregateFunctions.Add(CountFunctionName.K.ToUpper());
		aggregateFunctions.Add(CountFunctionName.e.ToUpper());
		aggregateFunctions.Add(CountFunctionName.r.ToUpper());
		aggregateFunctions.Add(CountFunctionName.p.ToUpper());
		aggregateFunctions.Add(CountFunctionName.h.ToUpper());
		aggregateFunctions.Add(CountFunctionName.j.ToUpper());
		aggregateFunctions.Add(CountFunctionName.X.ToUpper());
		aggregateFunctions.Add(CountFunctionName.M.ToUpper());

		// Custom aggregate functions
		aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());

		// Built-in functions with the OVER window
		windowedFunctions.Add(CountFunctionName.r.ToUpper());
		windowedFunctions.Add(CountFunctionName.K.ToUpper());
		windowedFunctions.Add(CountFunctionName.e.ToUpper());
		windowedFunctions.Add(CountFunctionName.S.ToUpper());
		windowedFunctions.Add(CountFunctionName.i.ToUpper());
		windowedFunctions.Add(CountFunctionName.p.ToUpper());
		windowedFunctions.Add(CountFunctionName.X.ToUpper());
		windowedFunctions.Add(CountFunctionName.h.ToUpper());
		windowedFunctions.Add(CountFunctionName.j.ToUpper());
		windowedFunctions.Add(CountFunctionName.t.ToUpper());
		windowedFunctions.Add(CountFunctionName.V.ToUpper());
		windowedFunctions.Add(CountFunctionName.Q.ToUpper());
		windowedFunctions.Add(CountFunctionName.C.ToUpper());
		windowedFunctions.Add(CountFunctionName.A.ToUpper());
		windowedFunctions.Add(CountFunctionName.O.ToUpper());
		windowedFunctions.Add(CountFunctionName.N.ToUpper());
	}

	internal SelectPlanBuilder(IQueryContext context, BuildContext builder, DbObject statement, SelectBuilderBase<IQueryContext> parent) : base(context, statement, parent)
	{
		M();
		buildContext = builder;
	}

	public static bool IsKeyword(string name)
	{
		// A null name gives false instead of throwing; any other name matches regardless of case.
		bool result = (name != null && aggregateFunctions.Contains (name.ToUpper ()));
		return result;
	}

	public static bool IsAggregateFunction(string name)
	{
		// Same test as IsKeyword, but against windowedFunctions.
		bool result = (name != null && windowedFunctions.Contains (name.ToUpper ()));
		return result;
	}

	public static bool IsWindowFunction(string name)
	{
		// Only these three fixed names count, compared through IdentifierUtil.NamesEqual rather
		// than the upper-cased sets.
		bool result = (IdentifierUtil.NamesEqual (name, "TumblingWindow") || 
				IdentifierUtil.NamesEqual (name, "HoppingWindow") || 
				IdentifierUtil.NamesEqual (name, "_ROW_NUMBER_"));
		return result;
	}

	public static bool IsNativeQuery(TableInfo table)
	{
		// Both table.IA() and a NativeQuery name from table.A() are required.
		bool result = (table.IA() && (IdentifierUtil.NamesEqual (table.A(), "NativeQuery")));
		return result;
	}

	public static void ThrowAmbiguousColumn(string column, TableInfo table)
	{
		// Always throws; the table suffix is added only when both the table and its g() value are
		// non-null.
		throw new System.Exception ("Ambiguous column name '" + column + "' " + (table == null || table.g () == null ? "" : " for '" + table.g () + "'"));
	}

	private static void ThrowStarNotAllowed(ColumnReference2 column)
	{
		// Names the clause by climbing from the column's parent to the topmost expression and
		// using that node's name.
		IExpression root = ((column == null) ? null : column.GetParent ());
		while (root != null && root.GetParent() != null) {
			root = root.GetParent ();
		}
		throw new System.Exception ("* cannot be put into clause " + root.GetName());
	}

	private static void ThrowUnknownColumn(ColumnReference2 column, System.Exception cause)
	{
		// A null column is reported as "..", and its message then names no clause.
		string name = ((column == null) ? ".." : column.GetTag ());
		IExpression root = ((column == null) ? null : column.GetParent());
		// The clause is named only when the column has a parent, found by climbing to the top of
		// the expression tree.
		if (root != null) {
			while (root.GetParent() != null) {
				root = root.GetParent ();
			}
			throw new System.Exception ("Unknown column name '" + name + "'in " + root.GetName(), cause);
		}
		throw new System.Exception ("Unknown column name '" + name + "'", cause);
	}

	private static void ThrowNotGrouped(string column, string expression, string clause)
	{
		SqlBuilder message = new SqlBuilder();
		// CheckGrouped passes an empty expression when the offending node is the whole term, so
		// the message then names just the column.
		if (expression.Length == 0)
		{
			message.Py("Column or expression '").Py(column);
		}
		else
		{
			message.Py("Expression '").Py(expression);
		}
		message.Py("' is invalid in the ").Py(clause).Py(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
		throw new System.Exception(message.ToString());
	}

	/// <summary>
	/// Merges this builder's columns (inner) into the parent's map (outer). Every outer "*" is
	/// replaced by one non-leaf column from each inner entry. Other outer columns that have an
	/// inner match get that match as their parent. Inner leaf columns are then added to outer as
	/// they are. The outer items are first copied into a separate list because outer is changed
	/// during the loop.
	/// </summary>
	private void MergeColumns(SelectPlanBuilder.ColumnMap outer, SelectPlanBuilder.ColumnMap inner, int level)
	{
// Expanding * symbols
		if (outer == null)
		{
			return;
		}
		ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
		foreach (SelectPlanBuilder.ColumnMap.ColumnEntry entry in outer.Values)
		{
			using (ColumnEnumerator<ColumnReference2> items = entry.GetItems().CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ColumnReference2 item = items.get_Current();
					outerColumns.Add(item);
				}
			}
		}
		using (ColumnEnumerator<ColumnReference2> outerItems = outerColumns.CreateEnumerator())
		{
			while (outerItems.MoveNext())
			{
				ColumnReference2 column = outerItems.get_Current();
				string name = column.GetTag();
				string table = column.GetKey().A();
				// Worked case: a star with weight 3 and inner entries for a and b becomes a with
				// weight 3 and b with weight 4. The order follows the inner map's case-insensitive
				// sorted keys.
				if (name.Equals("*"))
				{
					int order = column.GetWeight();
					foreach (SelectPlanBuilder.ColumnMap.ColumnEntry entry in inner.Values)
					{
						// An entry holding more than one non-leaf column cannot stand for a single
						// star column, so it is reported as ambiguous.
						if (entry.HasMultipleItems())
						{
							ThrowAmbiguousColumn(column.GetTag(), column.GetKey());
						}
						outer.RemoveColumn(column);
						using (ColumnEnumerator<ColumnReference2> innerItems = entry.GetItems().CreateEnumerator())
						{
							while (innerItems.MoveNext())
							{
								ColumnReference2 innerColumn = innerItems.get_Current();
								// Leaf items are skipped here; the loop at the end adds them.
								if (innerColumn.IsLeaf())
								{
									continue;
								}
								outer.AddColumn(innerColumn.GetSize2(), order++, innerColumn);
								// Only the first non-leaf item of an entry replaces the star.
								break;
							}
						}
					}
					continue;
				}
				// Builds the lookup key from the column table's A() value and the tag; a column
				// with no match in inner is left as it is.
				string key = string.Concat(table, ".", name);
				if (!inner.ContainsKey(key))
				{
					continue;
				}
				SelectPlanBuilder.ColumnMap.ColumnEntry match = inner.GetValue22(key);
				if (match.HasMultipleItems())
				{
					ThrowAmbiguousColumn(column.GetTag(), column.GetKey());
				}
				using (ColumnEnumerator<ColumnReference2> innerItems = match.GetItems().CreateEnumerator())
				{
					while (innerItems.MoveNext())
					{
						ColumnReference2 innerColumn = innerItems.get_Current();
						if (innerColumn.IsLeaf())
						{
							continue;
						}
						column.SetParent(innerColumn);
					}
				}
			}
		}
		// Inner leaf columns go to outer with order -1, so ComputeOrder gives them either
		// int.MaxValue or a newly generated weight.
		foreach (SelectPlanBuilder.ColumnMap.ColumnEntry entry in inner.Values)
		{
			using (ColumnEnumerator<ColumnReference2> innerItems = entry.GetItems().CreateEnumerator())
			{
				while (innerItems.MoveNext())
				{
					ColumnReference2 innerColumn = innerItems.get_Current();
					if (!innerColumn.IsLeaf())
					{
						continue;
					}
					outer.AddColumn(innerColumn.GetSize2(), -1, innerColumn);
				}
			}
		}
	}

	/// <summary>
	/// Requires the column to carry a table already; order -1 lets ColumnMap.ComputeOrder choose
	/// its weight.
	/// </summary>
	private void RegisterColumn(ColumnReference2 column)
	{
		Check.g(!(column.GetKey () == null));
		columns.AddColumn(this.V (), -1, column);
	}

	/// <summary>
	/// Gives an unqualified column a table before registering it. With no tables it throws, and
	/// with one table it takes that table. With several tables, a star is copied once per operand
	/// of each table, and any other name takes this.j().GetKey(), or is ambiguous when that is
	/// null. A column that already has a table is registered unchanged.
	/// </summary>
	protected void ResolveColumn(ColumnReference2 column, ItemList<TableInfo> tables)
	{
		Check.g(!(column == null));
		Check.g(column.IsRoot() || !IdentifierUtil.IsBlank(column.GetTag ()));

		TableInfo table = column.GetKey ();

		if (table == null) {
			string name = column.GetTag ();
			if (tables.CountItems() == 0) {
				ThrowUnknownColumn(column, null);
			}
			// A column for which IsEmpty() is true skips the multi-table handling and takes the
			// first table.
			if (tables.CountItems() > 1 && !column.IsEmpty ()) {
				// Worked case: for "*" over tables a and b, a copy is registered for each operand
				// of a and each operand of b. The original column itself is never registered,
				// because of the return below.
				if (LikeMatcher.M(name, "*")) {
					using (ColumnEnumerator<TableInfo> tableItems = tables.CreateEnumerator()) {
						while (tableItems.MoveNext()) {
							TableInfo source = tableItems.get_Current();
							ItemList<TableInfo> operands = ExpandOperands(source);
							using (ColumnEnumerator<TableInfo> operandItems = operands.CreateEnumerator()) {
								while (operandItems.MoveNext ()) {
									TableInfo operand = operandItems.get_Current ();
									ColumnReference2 copy = column.GetParent2 ();
									copy.SetKey (operand);
									RegisterColumn (copy);
								}
							}
						}
					}
					return;
				}

				table = this.j().GetKey();
				if (table == null) {
					ThrowAmbiguousColumn(name, null);
				}

				column.SetKey(table);
			} else {
				table = tables.GetAt (0);
				column.SetKey (table);
			}
		}

		this.RegisterColumn(column);
	}

	/// <summary>
	/// Appends the leaf tables reachable from the given table. When table.ID() is true, the table
	/// reached through R().U() is collected first. A table with neither H() nor L() is added
	/// itself, and one with only L() is added and stops the walk. Otherwise the walk continues with
	/// H().
	/// </summary>
	private static void CollectTables(ItemList<TableInfo> tables, TableInfo table)
	{
		if (table.ID ())
		{
			CollectTables(tables, table.R ().U ());
		}

		TableInfo inner = table.H ();
		ColumnSet source = table.L ();
		if (inner == null && source == null)
		{
			tables.Add(table);
		}
		else
		{
			if (inner != null)
			{
				table = inner;
			}
			else if (source != null)
			{
				tables.Add(table);
				return;
			}
			CollectTables(tables, table);
		}
	}

	/// <summary>
	/// Lists a table's operands: the leaves collected from H(), or else the table itself, followed
	/// by T() of each item along the Iw()/Y() chain until it ends.
	/// </summary>
	public static ItemList<TableInfo> ExpandOperands(TableInfo table)
	{
		ItemList<TableInfo> operands = new ItemList<TableInfo> ();
		if (table.H () != null) {
			CollectTables (operands, table.H ());
		}
		else {
			operands.Add (table);
		}

		RoutineDef routine = table.Iw();
		while (routine != null) {
			operands.Add (routine.T ());
			routine = routine.Y ();
		}
		return operands;
	}

	/// <summary>
	/// Builds the node for one term. For a function call the node type depends on the name. OVER
	/// windows need a name in windowedFunctions, a visible parent and no frame. Marker names map to
	/// pivot, unpivot and DISTINCT nodes. Other names are resolved through the session's query
	/// handler. The branches that return a QueryNode skip the argument loop at the end. Every other
	/// function node gets its arguments built as children, and a GroupedExpression also gets its
	/// window. Non-function terms become nested expressions, synthetic columns or column operands.
	/// </summary>
	private ExpressionNode2 BuildTerm(Expression term, IExpression parent, bool flag, ItemList<TableInfo> tables)
	{
		ExpressionNode2 node;
		if (term is AggregateTerm)
		{
			AggregateTerm function = (AggregateTerm)term;
			node = null;
			string name = function.e();
			if (name != null)
			{
				name = name.ToUpper();
			}
			bool detached = false;
			if (IsKeyword(name) || IsAggregateFunction(name))
			{
				// An aggregate whose parent is already an aggregate is rejected before any node is
				// built.
				if (parent != null && parent.IsHidden())
				{
					throw new System.Exception("Cannot perform an aggregate function on an expression containing an aggregate");
				}
				mBD window = function.A();
				if (window != null)
				{
					if (!IsAggregateFunction(name))
					{
						throw new System.Exception("Windowed function '" + name + "' is not supported.");
					}

					if (parent != null && !parent.IsVisible())
					{
						throw new System.Exception("Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
					}

					if (window.x() != null)
					{
						throw new System.Exception("Frame in the OVER window is not supported.");
					}
	
					node = new PivotNode(function, parent);
				}
				else
				{
					// Names that start with the pivot aggregation marker get a SecondaryJoinNode;
					// every other windowless aggregate gets a WindowAggregate.
					node = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (ExpressionNode2)new SecondaryJoinNode(function, parent) : new WindowAggregate(function, parent);
				}
			}
			else if (IdentifierUtil.NamesEqual(name, "_@@@UNPIVOT@@@_"))
			{
				node = new UnpivotQuery(function, parent, tables);
			}
			else if (IdentifierUtil.NamesEqual(name, "_@@@PIVOT@@@_"))
			{
				node = new PivotAggregation(function, parent, tables);
			}
			else if (IdentifierUtil.NamesEqual(name, "DISTINCT"))
			{
				node = new uDW(function, parent);
			}
			else if (IdentifierUtil.NamesEqual(name, SumFunctionName.f))
			{
				node = new SumFunctionName(name, parent, j());
			}
			else if (IdentifierUtil.NamesEqual(name, TableValueFunction.TableValueTypeName))
			{
				node = new TableValueFunction(name, parent, j());
			}
			else {
				ISessionContext session = this.j().GetSession();
				ICommandFactory handler = session.GetQueryHandler(e());
				FunctionResult resolved = handler.ResolveFunction(function);
				Check.g(!(resolved == null));
				bool serverSide = false;
				// The arguments built in this loop only serve to collect the tables they name.
				// They get no parent and are not kept, and the loop at the end builds them again
				// for the node finally chosen.
				if (resolved != null && resolved.IsDeterministic()) {
					SyncHashtable<string, TableInfo> referenced = new SyncHashtable<string, TableInfo>();
					using (IExpressionEnumerator<Expr> arguments = function.V().fr()) {
						while (arguments.MoveNext()) {
							Expr argument = arguments.get_Current();
							ExpressionNode2 argumentNode = this.BuildExpression(argument, function.n(), null, null, flag, tables);
							CollectTableRefs(argumentNode, referenced);
						}
					}
					// When every qualified argument column refers to one table alias, the call is
					// bound to that table and returned at once.
					if (referenced.GetCount() == 1) {
						TableInfo single = null;
						foreach (TableInfo value in referenced.GetValues()) {
							single = value;
							break;
						}
						return new QueryNode(function, parent, single);
					}
					// When no argument names a table, the call binds to the only table in scope,
					// if there is exactly one.
					if (referenced.GetCount() == 0 && tables.CountItems() == 1) {
						TableInfo single = tables.GetAt(0);
						return new QueryNode(function, parent, single);
					}

					FunctionResult serverFunction = null;
					try
					{
						// A lookup failure is swallowed and leaves serverFunction null, which
						// leads to the exception below.
						serverFunction = handler.FindFunction(name, 1, null);
					}
					catch (System.Exception)
					{
					}

					// The call is accepted only if its argument count lies within the server
					// function's range: with a minimum of 1 and a maximum of 3, two arguments pass
					// and four throw.
					int argumentCount = function.V().fv();
					if (! (serverFunction != null && serverFunction.GetMinArgs() <= argumentCount && !(serverFunction.GetMaxArgs() < argumentCount))) {
						throw new System.Exception("Statement clause with server-side function is not supported: " + SqlDialect.U().mj(function));
					}
					serverSide = true;
				}
				else if (IsWindowFunction(name)) {
					node = WindowFunction.CreateWindow(function, parent);
					function = ((WindowFunction)node).GetFunction();
				}

				if (! serverSide) {
					// Even a call that is not deterministic goes server-side when its parent is a
					// SumFunctionName or when any of these parent flags is set.
					serverSide = parent != null && (parent is SumFunctionName || parent.IsHidden() || parent.IsLeaf() || parent.IsEnabled() || parent.IsVisible() || parent.IsFocused());
				}
				
				if (serverSide) {
					if (IsWindowFunction(name)) {
						node = WindowFunction.CreateWindow(function, parent);
						function = ((WindowFunction)node).GetFunction();
					} else {
						ConvertedNode converted = ExpressionConverter.Instance.Convert(function);
						ParameterSet parameters = session.GetCursorFactory();
						node = new AggregateNode(function, converted, name, parent, parameters);
					}
				} else {
					// Otherwise the call gets a uXl node, and its arguments are built with a null
					// parent (see the detached flag below).
					node = new uXl(name, parent);
					detached = true;
				}
			}
			using (IExpressionEnumerator<Expr> arguments = function.V().fr())
			{
				while (arguments.MoveNext())
				{
					Expr argument = arguments.get_Current();
					// Each argument is built with the function node as parent, unless that node is
					// detached, and is appended as a new child through Swap(null, …).
					ExpressionNode2 argumentNode = this.BuildExpression(argument, function.n(), detached ? null : node, null, flag, tables);
					node.Swap(null, argumentNode);
				}
			}
			if (function.A() != null && node is GroupedExpression)
			{
				this.BuildWindow(function.A(), (GroupedExpression)node, tables);
			}
		}
		else
		{
			Expr inner = term.fZ();
			if (inner != null)
			{
				node = this.BuildExpression(inner, term.n(), parent, null, flag, tables);
			}
			else if (!(term is ColumnExpression))
			{
				throw new System.Exception("Not supported clause: " + term.e());
			}
			else if (term is ProjectionClause && term.fv() != null && term.fv().C() != null && term.fv().C().StartsWith ("mq1234567890"))
			{
				node = new SyntheticColumn(0, term.e(), term.fv());
			}
			else
			{
				node = new ColumnOperand(term, parent, term.fv());
			}
		}
		return node;
	}

	/// <summary>
	/// Builds the PARTITION BY and ORDER BY clauses of an OVER window and attaches them to the
	/// target through BuildOrdering.
	/// </summary>
	private void BuildWindow(mBD window, GroupedExpression target, ItemList<TableInfo> tables)
	{
		NodeList<Expr> partition = window.M();
		NodeList<OrderItem> ordering = window.A();

		// The ORDER BY list is dropped when it repeats the partition exactly: the same count,
		// every item ascending, and matching e() and M() names at each position.
		if (ordering != null && ordering.fv() > 0 && partition != null && partition.fv() == ordering.fv())
		{
			bool samePartition = true;
			for (int index = 0; index < ordering.fv(); index++)
			{
				OrderItem item = ordering.A(index);
				if (item.x() != SortDirection.Ascending)
				{
					samePartition = false;
					break;
				}
				Expr partitionTerm = partition.A(index);
				Expr orderTerm = item.B();

				if (partitionTerm is Expression && orderTerm is Expression)
				{
					Expression partitionExpression = ((Expression)partitionTerm);
					Expression orderExpression = ((Expression)orderTerm);
					if (!IdentifierUtil.NamesEqual(partitionExpression.e(), orderExpression.e()))
					{
						samePartition = false;
						break;
					}
					if (!IdentifierUtil.NamesEqual(partitionExpression.M(), orderExpression.M()))
					{
						samePartition = false;
						break;
					}
				}
				else {
					samePartition = false;
					break;
				}
			}

			if (samePartition)
			{
				ordering = null;
			}
		}

		if (ordering != null && ordering.fv() > 0 && partition != null)
		{
			// Inserting at position 0 from the last partition term back keeps the partition's
			// order: PARTITION BY a, b ORDER BY c gives the ordering a, b, c.
			for (int index = partition.fv() - 1; index >= 0; index--)
			{
				Expr partitionTerm = partition.A(index);
				ordering.I(0, new OrderItem(partitionTerm, SortDirection.Ascending, true, true));
			}
		}

		this.BuildOrdering(partition, ordering, tables, null, target);
	}

	/// <summary>
	/// Walks the subtree depth-first and records each column's table under its upper-cased alias,
	/// so repeated references to one alias count once. Columns without a table, tables without an
	/// alias, and aliases that LikeMatcher.M accepts against OperandBase.ConstantMarker are not
	/// recorded.
	/// </summary>
	private void CollectTableRefs(IExpression node, SyncHashtable<string, TableInfo> tables)
	{
		if (node.GetSiblings() != null)
		{
			using (ColumnEnumerator<ExpressionNode2> children = node.GetSiblings().CreateEnumerator())
			{
				while (children.MoveNext())
				{
					ExpressionNode2 child = children.get_Current();
					CollectTableRefs(child, tables);
				}
			}
		}
		if (node is ColumnReference2)
		{
			TableInfo table = ((ColumnReference2)node).GetKey();
			if (table != null)
			{
				string alias = table.C();
				if (alias != null && (!LikeMatcher.M(alias, OperandBase.ConstantMarker)))
				{
					tables.Put(alias.ToUpper(), table);
				}
			}
		}
	}

	/// <summary>
	/// Builds a node for a condition: logical and comparison nodes get two children, a NOT node
	/// gets one, and a LiteralNode becomes a correlated subquery over the outer columns it uses.
	/// Any other condition type throws.
	/// </summary>
	private ExpressionNode2 BuildCondition(CaptureFilter condition, string alias, IExpression parent, ProjectionItem join, bool flag, ItemList<TableInfo> tables)
	{
		ExpressionNode2 result;
		if (condition is BinaryNode)
		{
			LogicalExpression logical = new LogicalExpression((BinaryNode)condition, parent, join, flag);
			logical.H(this.BuildExpression(((BinaryNode)condition).C(), null, logical, null, flag, tables));
			logical.Y(this.BuildExpression(((BinaryNode)condition).W(), null, logical, null, flag, tables));
			result = logical;
		}
		else if (condition is ComparisonNode)
		{
			ComparisonFilter comparison = new ComparisonFilter((ComparisonNode)condition, parent, join, flag);
			Expr left = ((ComparisonNode)condition).H();
			Expr right = ((ComparisonNode)condition).I();
			// A comparison with only one side gets a boolean "true" constant on the other side. If
			// both sides are missing they stay null, and BuildExpression then supplies its default
			// constant.
			if (left == null && right != null)
			{
				left = new BoolConstant(DataKind.Boolean, "true");
			}
			if (right == null && left != null)
			{
				right = new BoolConstant(DataKind.Boolean, "true");
			}
			ExpressionNode2 leftNode = this.BuildExpression(left, null, comparison, null, flag, tables);
			ExpressionNode2 rightNode = this.BuildExpression(right, null, comparison, null, flag, tables);
			comparison.H(leftNode);
			comparison.Y(rightNode);
			result = comparison;
		}
		else if (condition is NotExpr)
		{
			uhe negation = new uhe((NotExpr)condition, parent, join, flag);
			negation.Swap(null, this.BuildExpression(((NotExpr)condition).U(), null, negation, join, flag, tables));
			result = negation;
		}
		else if (condition is LiteralNode)
		{
			ColumnSet subQuery = ((LiteralNode)condition).L();

			ItemList<OperandWrapper> operands = BuildCorrelatedOperands(subQuery, tables);

			GroupingNode reference = new GroupingNode(subQuery);
			CorrelatedSubQuery correlated = new CorrelatedSubQuery(operands, reference, alias, parent, flag, buildContext, j());
			result = correlated;
		}
		else
		{
			throw new System.Exception("Expression is not supported by condition clause: " + condition.ToString());
		}
		return result;
	}

	/// <summary>
	/// Resolves the subquery with a nested builder that has no parent, then collects the subquery's
	/// nodes that use the aliases of outer tables. The subquery's own aliases, gathered lower-cased
	/// along its R()/U() join chain, are skipped when they refer to the same A() name as the outer
	/// table, since that outer table is shadowed.
	/// </summary>
	private ItemList<OperandWrapper> BuildCorrelatedOperands(ColumnSet statement, ItemList<TableInfo> tables)
	{
		SelectPlanBuilder builder = new SelectPlanBuilder(j(), buildContext, statement, null);
		IDocumentModel model = new SqlQueryBuilder(j());
		builder.p(model);

		SyncHashtable<string, TableInfo> aliases = new SyncHashtable<string, TableInfo>();
		TableInfo table = statement.fu();
		while (table != null)
		{
			string alias = table.C();
			if (!IdentifierUtil.IsBlank (alias)) {
				aliases.Put(table.C().ToLower (), table);
			}
			ProjectionItem join = table.R();
			table = (join == null ? null : join.U());
		}

		ItemList<OperandWrapper> operands = new ItemList<OperandWrapper>();
		using (ColumnEnumerator<TableInfo> outerTables = tables.CreateEnumerator()) {
			while (outerTables.MoveNext()) {
				TableInfo outer = outerTables.get_Current ();
				string alias = outer.C();
				if (!IdentifierUtil.IsBlank (alias)) {
					alias = alias.ToLower ();
				}
				// Worked case: with outer alias "o" and a subquery over t AS x, "o" is not among
				// the subquery's aliases. Every node that model.FindNodes returns for "o" is
				// therefore wrapped as an operand.
				if (aliases.ContainsKey(alias)) {
					TableInfo local = aliases.Get(alias);
					if (IdentifierUtil.NamesEqual(outer.A(), local.A ())) {
						continue;
					}
				}

				ItemList<ColumnReference2> found = model.FindNodes(outer.C());
				using (ColumnEnumerator<ColumnReference2> foundItems = found.CreateEnumerator()) {
					while (foundItems.MoveNext()) {
						ColumnReference2 column = foundItems.get_Current ();
						operands.Add(new OperandWrapper(column));
					}
				}
			}
		}
		return operands;
	}

	/// <summary>
	/// Dispatches an expression to the matching builder; a null expression is first replaced by a
	/// constant made from MarkerStyle.j().
	/// </summary>
	private ExpressionNode2 BuildExpression(Expr expression, string alias, IExpression parent, ProjectionItem join, bool flag, ItemList<TableInfo> tables)
	{
		if (expression == null)
		{
			expression = new BoolConstant(MarkerStyle.j());
		}
		ExpressionNode2 result;
		if (expression is Expression)
		{
			result = this.BuildTerm((Expression)expression, parent, flag, tables);
		}
		else if (expression is CaptureFilter)
		{
			result = this.BuildCondition((CaptureFilter)expression, alias, parent, join, flag, tables);
		}
		else if (expression is BoolConstant)
		{
			result = new TableRef((BoolConstant)expression, parent, alias);
		}
		else if (expression is BinaryExpr)
		{
			result = BuildBinaryExpression((BinaryExpr)expression, parent, flag, tables);
		}
		else
		{
			if (expression is GroupingNode)
			{
				ColumnSet subQuery = ((GroupingNode)expression).M();
				// A subquery compared with a constant operand becomes a uBc when it selects one
				// column, and a uBi given the column count otherwise. A subquery that uses no
				// outer columns becomes a uBP, and any other becomes a ScalarSubQuery.
				if (subQuery is JoinStatement || subQuery is IAliasedSource)
				{
					bool constantOperand = parent != null && parent is ComparisonFilter && ((ComparisonFilter)parent).IsConstantOperand();
					if (constantOperand)
					{
						int columnCount = subQuery.fJ().fv();
						return columnCount == 1 ? (ExpressionNode2)new uBc((GroupingNode)expression, alias, parent, flag, buildContext, j()) : new uBi((GroupingNode)expression, alias, parent, flag, buildContext, j(), columnCount);
					}
					ItemList<OperandWrapper> operands = BuildCorrelatedOperands(subQuery, tables);
					if (!(operands != null && operands.CountItems() != 0))
					{
						return new uBP((GroupingNode)expression, alias, parent, flag, buildContext, j());
					}
					// The ScalarSubQuery's first argument is true only when it sits under a
					// parent.
					bool topLevel = parent == null;
					ScalarSubQuery scalar = new ScalarSubQuery(!topLevel, operands, (GroupingNode)expression, alias, parent, flag, buildContext, j());
					return scalar;
				}
			}
			// A GroupingNode whose subquery is of neither type falls through to the list test
			// here.
			if (expression is ExprList)
			{
				result = this.BuildList((ExprList)expression, alias, parent, join, flag, tables);
			}
			else
			{
				throw new System.Exception("Expression is not supported: " + expression.ToString());
			}
		}
		return result;
	}

	/// <summary>
	/// Builds each list element with the list node as parent and appends it in order; an empty list
	/// gives a node without children.
	/// </summary>
	private ExpressionNode2 BuildList(ExprList list, string alias, IExpression parent, ProjectionItem join, bool flag, ItemList<TableInfo> tables)
	{
		Expr[] items = list.S();
		uBQ node = new uBQ(parent);
		int index = 0;
		while (index < items.Length)
		{
			Expr item = items[index];
			node.Swap(null, this.BuildExpression(item, alias, node, join, flag, tables));
			index++;
		}

		return node;
	}

	/// <summary>
	/// Rewrites the binary expression as a call named EXPR with three arguments, the x() value as a
	/// string constant followed by the two operands, and sends it through BuildTerm.
	/// </summary>
	private ExpressionNode2 BuildBinaryExpression(BinaryExpr expression, IExpression parent, bool flag, ItemList<TableInfo> tables)
	{
		NodeList<Expr> arguments = new NodeList<Expr> ();
		arguments.Add (new BoolConstant (DataKind.String, expression.x ()));
		arguments.Add (expression.C ());
		arguments.Add (expression.e ());
		ExpressionNode2 node = BuildTerm (new AggregateTerm ("EXPR", arguments), parent, flag, tables);
		return node;
	}

	/// <summary>
	/// Collects the column references under a node, children first. When a selectList is given, a
	/// column that refers to a select item by ordinal position or by name is replaced in the tree
	/// by that item's rebuilt expression. The columns of the replacement are returned in its place.
	/// The children are copied to an array first because replacements change the sibling list
	/// during the walk.
	/// </summary>
	protected ItemList<ColumnReference2> ExpandSelectItems(IExpression node, NodeList<Expression> selectList, ProjectionItem join, bool flag, ItemList<TableInfo> tables)
	{
		ItemList<ColumnReference2> found = new ItemList<ColumnReference2>();
		if (node == null)
		{
			return found;
		}
		ItemList<ExpressionNode2> children = node.GetSiblings();
		if (children != null)
		{
			ExpressionNode2[] childArray = children.ToArrayOf(typeof(ExpressionNode2));
			for (int index = 0; index < childArray.Length; index++)
			{
				ExpressionNode2 child = childArray[index];
				found.AddAll(this.ExpandSelectItems(child, selectList, join, flag, tables));
			}
		}
		if (node is ColumnReference2 && !(node is CorrelatedSubQuery))
		{
			ColumnReference2 column = (ColumnReference2)node;
			int position = - 1;
			// A position is read only for a top-level ORDER BY term that is an integer literal
			// directly under its clause. For example, ORDER BY 2 with three select items gives
			// index 1.
			if (selectList != null && column.IsVisible())
			{
				if (column.IsRoot())
				{
					IExpression owner = column.GetParent();
					if (owner != null && owner.GetParent() == null)
					{
						Expr attributes = column.GetAttributes();
						if (attributes != null && (attributes.fX()))
						{
							MarkerStyle literal = attributes.fr();
							if (literal != null && (literal.U() == DataKind.Integer))
							{
								position = literal.e(- 1);
							}
						}
					}
					if (position >= 0)
					{
						// Positions start at 1: ORDER BY 0, or a position above the number of
						// select items, is rejected.
						if (position == 0 || position > selectList.fv())
						{
							throw new System.Exception("The ORDER BY position number " + (position) + " is out of range of the number of items in the select list.");
						}
						position--;
					}
				}
			}
			// The lookup by name is tried only for columns flagged IsVisible, IsEnabled or
			// HasChildren.
			if (position < 0 && (column.IsVisible() || column.IsEnabled() || column.HasChildren()))
			{
				position = this.FindSelectItem(column, selectList);
			}
			if (position >= 0)
			{
				Expression selected = selectList.A(position);
				IExpression parent = node.GetParent();
				ExpressionNode2 replacement = this.BuildExpression(selected, selected.n(), parent, join, flag, tables);
				// A column with no parent is not attached anywhere, so only the replacement's
				// columns are returned.
				if (parent != null)
				{
					parent.Swap(column, replacement);
				}
				// The replacement is expanded with a null selectList, so the select list is never
				// substituted into itself.
				ItemList<ColumnReference2> replaced = ExpandSelectItems(replacement, null, join, flag, tables);
				return replaced;
			}
			found.Add(column);
		}
		return found;
	}

	private TableInfo ResolveSource(DbObject statement, TableInfo table)
	{
		TableInfo result = ApplyOrdering(statement, table);
		return result;
	}

	/// <summary>
	/// Runs the statement's own GROUP BY and ORDER BY without a window target, and keeps the result
	/// for FinishResolution.
	/// </summary>
	private void ResolveGrouping(DbObject statement, ItemList<TableInfo> tables)
	{
		this.separateOrdering = this.BuildOrdering(this.GetGroupBy(statement), this.GetOrderBy(statement), tables, this.GetSelectList(statement), null);
	}

	private NodeList<Expr> GetGroupBy(DbObject statement)
	{
		NodeList<Expr> terms = this.ReadGroupByTerms(statement);
		return terms;
	}

	private NodeList<OrderItem> GetOrderBy(DbObject statement)
	{
		NodeList<OrderItem> terms = ReadOrderByTerms(statement);
		return terms;
	}

	private NodeList<Expression> GetSelectList(DbObject statement)
	{
		NodeList<Expression> terms = this.ReadSelectTerms(statement);
		return terms;
	}

	private void ResolveHaving(DbObject statement, ItemList<TableInfo> tables)
	{
		ResolveHavingCondition(statement, tables);
	}

	private void ApplyLimits(DbObject statement, IDocumentModel model)
	{
		CopyLimits(statement, model);
	}

	/// <summary>
	/// The default ResolveJoinConditions requires exactly one table, so an empty list skips it.
	/// </summary>
	private void ResolveJoins(ItemList<TableInfo> tables)
	{
		if (tables.CountItems() > 0) {
			ResolveJoinConditions (tables);
		}
	}

	private void ResolveCrossApply(IDocumentModel model, ItemList<TableInfo> tables)
	{
		ExpandPivotColumns(model, tables);
	}

	private void ResolveSelectList(DbObject statement, ItemList<TableInfo> tables)
	{
		ResolveExpressionList(statement.fJ(), tables);
	}

	/// <summary>
	/// Returns the index of the select item whose alias n() equals the column's title, or -1. If
	/// the column and the item both carry a non-blank table alias, equal aliases return at once and
	/// different ones skip the item. A second match in any other case throws as ambiguous.
	/// </summary>
	private int FindSelectItem(ColumnReference2 column, NodeList<Expression> selectList)
	{
		if (selectList == null) {
			return - 1;
		}
		string name = column.GetTitle ();
		TableInfo table = column.GetKey ();
		string alias = table == null ? null : table.C ();
		int index = - 1;
		int found = - 1;
		using (IExpressionEnumerator<Expression> items = selectList.fr ()) {
			while (items.MoveNext()) {
				Expression item = items.get_Current ();
				index++;
				if (IdentifierUtil.NamesEqual(name, item.n()))
				{
					if (alias != null)
					{
						TableInfo itemTable = item.fv();
						if (itemTable != null)
						{
							string itemAlias = itemTable.C();
							if (!IdentifierUtil.IsBlank(itemAlias))
							{
								if (IdentifierUtil.NamesEqual(itemAlias, alias))
								{
									return index;
								}
								continue;
							}
						}
					}

					// Worked case: an unqualified ORDER BY x against the items a.x and b.x matches
					// both and throws. Qualifying it as b.x returns index 1 on the second item.
					if (found >= 0)
					{
						ThrowAmbiguousColumn(name, table);
					}
					found = index;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Builds the GROUP BY and ORDER BY clauses, resolves their columns and returns true when the
	/// ordering must be applied separately from the grouping. With a window target the clauses are
	/// attached to it. Without one, ORDER BY terms that equal GROUP BY terms are removed from both
	/// clauses.
	/// </summary>
	private bool BuildOrdering(NodeList<Expr> groupTerms, NodeList<OrderItem> orderTerms, ItemList<TableInfo> tables, NodeList<Expression> selectList, GroupedExpression target)
	{
		if ((groupTerms == null || groupTerms.fv() == 0) && (orderTerms == null || orderTerms.fv() == 0)) {
			return false;
		}
		ItemList<ColumnReference2> orderColumns = null;
		WindowClause orderClause = null;
		SyncHashtable<IExpression, OrderItem> orderMap = null;
		bool separate = false;
		if (orderTerms != null && orderTerms.fv() > 0)
		{
			orderMap = new SyncHashtable<IExpression, OrderItem> ();
			orderClause = new WindowClause (null, orderTerms, target);
			orderClause.SetOrderMap (orderMap);
			using (IExpressionEnumerator<OrderItem> items = orderTerms.fr ()) {
				while (items.MoveNext()) {
					OrderItem item = items.get_Current ();
					// orderMap keeps the ORDER BY item each built node came from; it is handed to
					// the clause through SetOrderMap.
					ExpressionNode2 node = this.BuildExpression (item.B (), null, orderClause, null, false, tables);
					orderClause.Swap (null, node);
					orderMap.Put (node, item);
				}
			}

			// The first expansion substitutes select items and resolves the columns it finds. The
			// second expansion walks the final tree without substitution, and a column flagged
			// IsHidden or IsFocused there forces separate ordering.
			orderColumns = ExpandSelectItems(orderClause, selectList, null, false, tables);
			using (ColumnEnumerator<ColumnReference2> found = orderColumns.CreateEnumerator()) {
				while (found.MoveNext()) {
					ColumnReference2 column = found.get_Current ();
					ResolveColumn(column, tables);
				}
			}
			orderColumns = ExpandSelectItems (orderClause, null, null, false, tables);
			using (ColumnEnumerator<ColumnReference2> found = orderColumns.CreateEnumerator()) {
				while (found.MoveNext()) {
					ColumnReference2 column = found.get_Current ();
					if (column.IsHidden () || column.IsFocused ()) {
						separate = true;
						break;
					}
				}
			}
		}
		ItemList<ColumnReference2> groupColumns = null;
		WindowClause groupClause = null;
		if (groupTerms != null && groupTerms.fv() > 0)
		{
			// When the ordering is already known to be separate, the GROUP BY clause is built
			// without the ORDER BY terms.
			groupClause = new WindowClause(groupTerms, separate ? null : orderTerms, target);
			using (IExpressionEnumerator<Expr> items = groupTerms.fr())
			{
				while (items.MoveNext())
				{
					Expr item = items.get_Current();
					ExpressionNode2 node = this.BuildExpression(item, null, groupClause, null, false, tables);
					groupClause.Swap(null, node);
				}
			}

			groupColumns = ExpandSelectItems(groupClause, selectList, null, false, tables);
			using (ColumnEnumerator<ColumnReference2> found = groupColumns.CreateEnumerator())
			{
				while (found.MoveNext())
				{
					ColumnReference2 column = found.get_Current();
					ResolveColumn(column, tables);
				}
			}
			groupColumns = ExpandSelectItems(groupClause, null, null, false, tables);
		}

		// Worked case: GROUP BY a, b ORDER BY b removes b from both clauses, along with its
		// registered columns, and returns false. Adding ORDER BY c, which matches no group term,
		// makes it return true.
		if (target == null && !separate && orderColumns != null && groupColumns != null)
		{
			ItemList<ExpressionNode2> orderNodes = orderClause.GetSiblings();
			ItemList<ExpressionNode2> groupNodes = groupClause.GetSiblings();

			// Walking from the last item means a removal can only shift items that were already
			// visited, if the sibling list is shared with the clause.
			for (int orderIndex = orderNodes.CountItems() - 1; orderIndex >= 0; orderIndex--)
			{
				ExpressionNode2 orderNode = orderNodes.GetAt(orderIndex);
				bool matched = false;
				for (int groupIndex = 0; groupIndex < groupNodes.CountItems(); groupIndex++)
				{
					ExpressionNode2 groupNode = groupNodes.GetAt(groupIndex);
					if (orderNode.Compare(groupNode, this.j()))
					{
						groupClause.RemoveNodeFromChain(groupNode);
						using (ColumnEnumerator<ColumnReference2> found = ExpandSelectItems(orderNode, null, null, false, tables).CreateEnumerator())
						{
							while (found.MoveNext())
							{
								ColumnReference2 column = found.get_Current();
								columns.RemoveColumn(column);
							}
						}
						orderClause.RemoveNode(orderNode);
						matched = true;
						break;
					}
				}
				if (! matched)
				{
					separate = true;
					break;
				}
			}
		}
		if (target != null)
		{
			if (groupClause != null)
			{
				target.Swap(null, groupClause);
			}
			if (orderClause != null)
			{
				target.Swap(null, orderClause);
			}
		}
		return separate;
	}

	/// <summary>
	/// Builds a condition, substitutes select items when a selectList is given, and resolves every
	/// column that remains; a null condition does nothing.
	/// </summary>
	private void ResolveCondition(CaptureFilter condition, ItemList<TableInfo> tables, ProjectionItem join, bool flag, NodeList<Expression> selectList)
	{
		if (condition == null)
		{
			return;
		}
		ExpressionNode2 node = this.BuildExpression(condition, null, null, join, flag, tables);
		ItemList<ColumnReference2> found = ExpandSelectItems(node, selectList, join, flag, tables);
		using (ColumnEnumerator<ColumnReference2> items = found.CreateEnumerator())
		{
			while (items.MoveNext())
			{
				ColumnReference2 column = items.get_Current();
				ResolveColumn(column, tables);
			}
		}
	}

	/// <summary>
	/// Checks the grouping rules over every registered column. A "*" is rejected under clauses
	/// flagged IsLeaf or IsEnabled, and also inside an aggregate whose root is not read-only. An
	/// aggregate in a column flagged IsEnabled raises the GROUP BY error. The top-level terms are
	/// then sorted into grouping, ordering and HAVING sets. ORDER BY terms are checked only when
	/// the query has an aggregate or grouping, while HAVING terms are always checked.
	/// </summary>
	private static void ValidateGrouping(ComparableSortedMap<string, IPageSource2> groups, IQueryContext context)
	{
		bool hasAggregate = false;
		HashSet<ExpressionNode2> groupNodes = new HashSet<ExpressionNode2>();
		HashSet<ExpressionNode2> orderNodes = new HashSet<ExpressionNode2>();
		HashSet<ExpressionNode2> havingNodes = new HashSet<ExpressionNode2>();
		foreach (IPageSource2 group in groups.Values)
		{
			using (ColumnEnumerator<ColumnReference2> items = group.GetElements().CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ColumnReference2 column = items.get_Current();
					if (column.IsHidden())
					{
						hasAggregate = true;
					}
					if (IdentifierUtil.NamesEqual(column.GetTag(), "*"))
					{
						if (column.IsLeaf () || column.IsEnabled ())
						{
							ThrowStarNotAllowed(column);
						}
						if (column.IsHidden())
						{
							IExpression root = column;
							while (root.GetParent() != null)
							{
								root = root.GetParent();
							}
							if (root.IsHidden() && !((IAggregateExpression)root).IsReadOnly())
							{
								ThrowStarNotAllowed(column);
							}
						}
					}

					if (column.IsEnabled())
					{
						if (column.IsHidden())
						{
							throw new System.Exception("Cannot use an aggregate in GROUP BY clause");
						}
						if (! column.IsFocused())
						{
							AddRootNode(column, groupNodes);
						}
					}
					else if (column.IsVisible())
					{
						if (! column.IsFocused())
						{
							AddRootNode(column, orderNodes);
						}
					}
					else if (!(column.IsHidden() || column.IsRoot()))
					{
						if (column.HasChildren())
						{
							AddRootNode(column, havingNodes);
						}
					}
				}
			}
		}
		// Worked case: GROUP BY a ORDER BY b puts b among the ordering terms, and no grouping term
		// matches it, so the ORDER BY error names b.
		if (hasAggregate || groupNodes.Count > 0)
		{
			CheckGrouped(orderNodes, groupNodes, "ORDER BY", context);
		}
		CheckGrouped(havingNodes, groupNodes, "HAVING", context);
	}

	/// <summary>
	/// Adds the term that sits directly under the topmost node. For the chain column → f → clause,
	/// with clause having no parent, it adds f; a column with no parent is added itself.
	/// </summary>
	private static void AddRootNode(ColumnReference2 column, HashSet<ExpressionNode2> roots)
	{
		ExpressionNode2 root = column;
		IExpression current = root;
		while ((current is ExpressionNode2) && (current).GetParent() != null)
		{
			root = (ExpressionNode2)current;
			current = current.GetParent();
		}
		roots.Add(root);
	}

	/// <summary>
	/// Aggregate terms (IsHidden) and terms flagged IsFocused are exempt; any other term must
	/// consist of grouping terms, or an error naming its first ungrouped part is thrown.
	/// </summary>
	private static void CheckGrouped(HashSet<ExpressionNode2> nodes, HashSet<ExpressionNode2> groupNodes, string clause, IQueryContext context)
	{
		foreach (ExpressionNode2 node in nodes) {
			if (node.IsHidden()) {continue;}
			if (node.IsFocused()) {continue;}
			IExpression ungrouped = FindUngrouped(node, groupNodes, context);
			if (ungrouped != null)
			{
				ThrowNotGrouped(ungrouped.GetName(), (node == ungrouped) ? "" : node.GetName(), clause);
			}
		}
	}

	/// <summary>
	/// Returns null when the node equals a grouping term or sits directly under a subquery, and
	/// otherwise searches the children. A node with no child list is returned as ungrouped. Worked
	/// case: with GROUP BY a, the term a + b fails to match, its child a matches, and leaf b is
	/// returned.
	/// </summary>
	internal static IExpression FindUngrouped(IExpression node, HashSet<ExpressionNode2> groupNodes, IQueryContext context)
	{
		foreach (ExpressionNode2 grouped in groupNodes) {
			if (node.Compare (grouped, context)) {
				return null;
			}
		}
		if (node.GetParent () != null && node.GetParent () is SubQueryBase) {
			return null;
		}
		ItemList<ExpressionNode2> children = node.GetSiblings ();
		if (children != null)
		{
			using (ColumnEnumerator<ExpressionNode2> items = children.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ExpressionNode2 child = items.get_Current();
					if (child.IsRoot())
					{
						continue;
					}
					// Children flagged IsRoot or IsHidden are not checked.
					if (child.IsHidden())
					{
						continue;
					}
					IExpression ungrouped = FindUngrouped(child, groupNodes, context);
					if (ungrouped != null)
					{
						return ungrouped;
					}
				}
			}
			return null;
		}
		return node;
	}

	/// <summary>
	/// Returns the map's cached per-table groups, which are rebuilt only after RemoveColumn clears
	/// the cache.
	/// </summary>
	private ComparableSortedMap<string, IPageSource2> GetColumnGroups()
	{
		ComparableSortedMap<string, IPageSource2> groups = columns.KeyCount();
		return groups;
	}

	/// <summary>
	/// The order matters: join conditions append the joined tables before the select list, WHERE
	/// and later clauses are resolved against the list.
	/// </summary>
	protected override ItemList<TableInfo> ResolveStatement(IDocumentModel model, DbObject statement)
	{
		ItemList<TableInfo> tables = base.ResolveStatement(model, statement);
		this.ResolveJoins(tables);
		this.ResolveSelectList(statement, tables);
		this.ResolveCondition(statement.fw(), tables, null, false, null);
		this.ResolveGrouping(statement, tables);
		this.ResolveHaving(statement, tables);
		this.ApplyLimits(statement, model);
		this.ResolveCrossApply(model, tables);
		return tables;
	}

	/// <summary>
	/// Gives the next resolution an empty column map.
	/// </summary>
	protected override void ResetState(ItemList<IHandlerSet<IQueryContext>> handlers)
	{
		base.ResetState(handlers);
		columns = new SelectPlanBuilder.ColumnMap();
	}

	/// <summary>
	/// The parent's map is updated before validation. When there is no parent, MergeColumns returns
	/// at once, and the cast assumes that any parent is a SelectPlanBuilder.
	/// </summary>
	protected override void FinishResolution(int level, IDocumentModel model)
	{
		this.MergeColumns(this.vr() == null ? null : ((SelectPlanBuilder)this.vr()).columns, columns, level);
		ValidateGrouping(this.GetColumnGroups(), this.j());
		model.SetMap(this.GetColumnGroups(), this.separateOrdering);
	}

	/// <summary>
	/// Passes the base result through ApplyOrdering, which by default chains the FROM sources with
	/// inner joins.
	/// </summary>
	protected override TableInfo ResolveProjectionNode(DbObject statement)
	{
		TableInfo table = base.ResolveProjectionNode(statement);
		TableInfo result = this.ResolveSource(statement, table);
		return result;
	}

	/// <summary>
	/// Select items are expanded without a select list, so an item is never replaced by another
	/// item; the item's alias n() is passed to BuildExpression.
	/// </summary>
	protected virtual void ResolveExpressionList(NodeList<Expression> terms, ItemList<TableInfo> tables)
	{
		using (IExpressionEnumerator<Expression> items = terms.fr())
		{
			while (items.MoveNext())
			{
				Expression term = items.get_Current();
				ExpressionNode2 node = this.BuildExpression(term, term.n(), null, null, false, tables);
				ItemList<ColumnReference2> found = ExpandSelectItems(node, null, null, false, tables);
				using (ColumnEnumerator<ColumnReference2> foundItems = found.CreateEnumerator())
				{
					while (foundItems.MoveNext())
					{
						ColumnReference2 column = foundItems.get_Current();
						ResolveColumn(column, tables);
					}
				}
			}
		}
	}

	/// <summary>
	/// The default readers cast to JoinStatement, so other statement types throw
	/// InvalidCastException unless a subclass overrides them.
	/// </summary>
	protected virtual NodeList<Expr> ReadGroupByTerms(DbObject statement)
	{
		JoinStatement select = (JoinStatement)statement;
		NodeList<Expr> terms = select.mh();
		return terms;
	}

	protected virtual NodeList<OrderItem> ReadOrderByTerms(DbObject statement)
	{
		JoinStatement select = (JoinStatement)statement;
		NodeList<OrderItem> terms = select.my();
		return terms;
	}

	protected virtual NodeList<Expression> ReadSelectTerms(DbObject statement)
	{
		NodeList<Expression> terms = statement.fJ();
		return terms;
	}

	/// <summary>
	/// The flag is true for HAVING, and the select list is passed so that HAVING terms can refer to
	/// select items.
	/// </summary>
	protected virtual void ResolveHavingCondition(DbObject statement, ItemList<TableInfo> tables)
	{
		JoinStatement select = (JoinStatement)statement;
		ResolveCondition(select.Y(), tables, null, true, statement.fJ());
	}

	protected virtual void CopyLimits(DbObject statement, IDocumentModel model)
	{
		JoinStatement select = (JoinStatement)statement;
		model.SetDepth(select.L());
		model.SetCount(select.n());
	}

	/// <summary>
	/// Each joined table is appended before its ON condition is resolved. For a JOIN b JOIN c, b's
	/// condition sees [a, b] and c's sees [a, b, c].
	/// </summary>
	protected virtual void ResolveJoinConditions(ItemList<TableInfo> tables)
	{
		Check.g(tables.CountItems() == 1);
		TableInfo table = tables.GetAt(0);
		ProjectionItem join = table.R();
		while (join != null)
		{
			table = join.U();
			tables.Add(table);
			ResolveCondition(join.S(), tables, join, false, null);
			join = table.R();
		}
	}

	/// <summary>
	/// For each table after the first that has the cross-apply prefix, the outer columns used by
	/// its L() statement are resolved against every table. That statement is then merged into the
	/// model through an ExpressionVisitor over those operands.
	/// </summary>
	protected virtual void ExpandPivotColumns(IDocumentModel model, ItemList<TableInfo> tables)
	{
		for (int index = 1; index < tables.CountItems(); index++)
		{
			TableInfo table = tables.GetAt(index);
			if (!CrossApplyRewriter.HasCrossApplyPrefix(table))
			{
				continue;
			}
			ItemList<OperandWrapper> operands = BuildCorrelatedOperands(table.L(), tables);
			using (ColumnEnumerator<OperandWrapper> items = operands.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					OperandWrapper operand = items.get_Current();
					ColumnReference2 column = operand.GetWrapped();
					// The wrapper's child is cleared with AddChild(null) before its wrapped column
					// is resolved.
					operand.AddChild(null);
					ResolveColumn(column, tables);
				}
			}
			model.Merge(table.L(), new ExpressionVisitor(operands));
		}
	}

	/// <summary>
	/// When the first table has no R() join but the statement lists several sources, the sources
	/// are rebuilt into a right-nested chain of inner joins. Only the join nearest the end carries
	/// the WHERE condition. Worked case: sources [a, b, c] with WHERE w give a joined to (b joined
	/// to c on w), with a null condition on a's join.
	/// </summary>
	internal static TableInfo AttachOrderingTerms(TableInfo table, JoinStatement statement)
	{
		CaptureFilter condition = statement.fw();
		NodeList<TableInfo> sources = statement.H();
		if (table.R() == null && sources.fv() > 1)
		{
			TableInfo joined = sources.A(sources.fv() - 1);
			for (int index = sources.fv() - 2; index >= 0; index--)
			{
				ProjectionItem join = new ProjectionItem(JoinKind.Inner, joined, condition);
				TableInfo source = sources.A(index);
				source = new TableInfo(source.I(), source.V(), source.A(), source.C(), join, null, source.L(), null, source.Iw(), source.II());
				joined = source;
				// Clearing the condition after the first pass keeps it on the innermost join only.
				condition = null;
			}
			table = joined;
		}
		return table;
	}

	protected virtual TableInfo ApplyOrdering(DbObject statement, TableInfo table)
	{
		TableInfo result = AttachOrderingTerms(table, (JoinStatement)statement);
		return result;
	}

	/// <summary>
	/// Case-insensitive sorted map from a "table.name" key to the columns registered under it. A
	/// per-table grouping is built lazily, cached in groups and cleared by RemoveColumn.
	/// </summary>
	public sealed class ColumnMap : ComparableSortedMap<string, SelectPlanBuilder.ColumnMap.ColumnEntry>
	{
		private ComparableSortedMap<string, IPageSource2> groups = null;
		public ColumnMap() : base(new CaseInsensitiveComparer())
		{

		}

		/// <summary>
		/// Weights generated for columns without an explicit order are 9999, 19999, 29999 and so
		/// on, in registration order.
		/// </summary>
		private int lastOrder = - 1;

		/// <summary>
		/// Columns flagged IsLeaf, IsEnabled or IsVisible get int.MaxValue, so they sort after all
		/// others. A non-negative order is kept. A negative one gets the next weight, 10000 above
		/// the previous.
		/// </summary>
		private int ComputeOrder(int order, ExpressionNode2 node)
		{
			int result;
			if (node != null && (node.IsLeaf () || node.IsEnabled () || node.IsVisible ()))
			{
				result = int.MaxValue;
			}
			else if (order >= 0)				
			{
				result = order;
			}
			else {
				lastOrder += 10000;
				result = lastOrder;
			}
			return result;
		}

		private string MakeKey(string name, string table)
		{
			// A null table gives a key such as ".name".
			string key = (null == (table) ? "" : table) + "." + name;
			return key;
		}

		/// <summary>
		/// The key comes from the column's GetTitle and GetText; the entry is created the first
		/// time the key is seen, and the stored item is a copy of the column.
		/// </summary>
		public void AddColumn(int level, int order, ColumnReference2 column)
		{
			string key = this.MakeKey(column.GetTitle(), column.GetText());

			SelectPlanBuilder.ColumnMap.ColumnEntry entry;
			if (this.ContainsKey(key))
			{
				entry = this.GetValue22(key);
			}
			else
			{
				entry = new SelectPlanBuilder.ColumnMap.ColumnEntry();
				this.Replace22(key, entry);
			}
			entry.AddItem(level, ComputeOrder(order, column), column);
		}

		/// <summary>
		/// A column whose GetKind2() is null fails the check. The key is removed once its entry has
		/// no items left, and the cached grouping is invalidated.
		/// </summary>
		public void RemoveColumn(ColumnReference2 column)
		{
			SelectPlanBuilder.ColumnMap.ColumnEntry entry = column.GetKind2();
			string key = this.MakeKey(column.GetTitle(), column.GetText());
			Check.g(!(entry == null), "Associated node is not assigned");
			entry.GetItems().Remove(column);
			if (entry.GetItems().CountItems() == 0)
			{
				this.Remove(key);
			}
			this.groups = null;
		}

		/// <summary>
		/// Groups the columns by GetKey().g(), case-insensitively, so every registered column needs
		/// a table. The result is cached until the next RemoveColumn.
		/// </summary>
		public ComparableSortedMap<string, IPageSource2> KeyCount()
		{
			if (this.groups != null) {
				return this.groups;
			} 
			ComparableSortedMap<string, IPageSource2> result = new ComparableSortedMap<string, IPageSource2>(new CaseInsensitiveComparer());
			foreach (SelectPlanBuilder.ColumnMap.ColumnEntry entry in this.Values)
			{
				using (ColumnEnumerator<ColumnReference2> items = entry.GetItems().CreateEnumerator())
				{
					while (items.MoveNext())
					{
						ColumnReference2 column = items.get_Current();
						string table = column.GetKey().g();
						IPageSource2 group;
						if (result.ContainsKey(table))
						{
							group = result.GetValue22(table);
						}
						else
						{
							group = new SelectPlanBuilder.GroupEntry();
							result.Replace22(table, group);
						}
						group.AddElement(column);
					}
				}
			}
			this.groups = result;
			return result;
		}

		/// <summary>
		/// Holds the copies registered under one key.
		/// </summary>
		public sealed class ColumnEntry
		{
			private ItemList<ColumnReference2> items = new ItemList<ColumnReference2>();

			public ColumnEntry()
			{
			}

			/// <summary>
			/// Stores a copy created with this entry and the given level, giving it the order as
			/// its weight. The copy replaces the original in the parent, so the tree refers to the
			/// registered copy. Later removals must therefore pass that copy.
			/// </summary>
			public void AddItem(int level, int order, ColumnReference2 column)
			{
				Check.g(!(column == null));
				IExpression parent = column.GetParent();
				ColumnReference2 copy = column.Create(level, this);
				copy.SetWeight(order);
				if (parent != null)
				{
					parent.Swap(column, copy);
				}
				this.items.Add(copy);
			}

			/// <summary>
			/// Only non-leaf items count: two of them give true, while one non-leaf item plus any
			/// number of leaf items gives false.
			/// </summary>
			public bool HasMultipleItems()
			{
				int count = 0;
				using (ColumnEnumerator<ColumnReference2> entries = items.CreateEnumerator()) {
					while (entries.MoveNext()) {
						ColumnReference2 item = entries.get_Current();
						if (! item.IsLeaf())
						{
							count++;
						}
					}
				}
				bool result = count > 1;
				return result;
			}

			/// <summary>
			/// Returns the live list, so RemoveColumn's removal changes this entry directly.
			/// </summary>
			public ItemList<ColumnReference2> GetItems()
			{
				ItemList<ColumnReference2> result = items;
				return result;
			}
		}
	}

	/// <summary>
	/// Column list for one table, with a page value that starts at -1 and is returned as is by
	/// GetPageCount.
	/// </summary>
	public sealed class GroupEntry : ItemList<ColumnReference2>, IPageSource2
	{
		private int page;
		public GroupEntry()
		{
			page = - 1;

		}

		public int GetPageCount()
		{
			int result = page;
			return result;
		}

		public void SetPage(int value)
		{
			page = value;
		}

		public ItemList<ColumnReference2> GetElements()
		{
			ItemList<ColumnReference2> result = this;
			return result;
		}

		public void AddElement(ColumnReference2 column)
		{
			this.Add(column);
		}
	}

	/// <summary>
	/// Column node named after an identifier constant, with its level used for both level and order
	/// and its table key set directly.
	/// </summary>
	internal sealed class SyntheticColumn : TableRef
	{
		private bool resolving = false;
		public SyntheticColumn(int level, string name, TableInfo table) : base(new BoolConstant(new MarkerStyle(DataKind.Identifier, name)), null, name, name)
		{
			this.SetLevel(level);
			this.SetOrder(level);
			this.SetKey(table);
		}

		/// <summary>
		/// The context is ignored.
		/// </summary>
		public override void SetContext(IQueryContext context)
		{
		}

		/// <summary>
		/// IsRoot reports false while the base resolution runs; the finally block restores it even
		/// when resolution throws.
		/// </summary>
		public override IValueNode Resolve(IRow row)
		{
			IValueNode value;
			try
			{
				this.resolving = true;
				value = base.Resolve(row);
			}
			finally
			{
				this.resolving = false;
			}
			return value;
		}

		/// <summary>
		/// True at every time except during Resolve.
		/// </summary>
		public override bool IsRoot()
		{
			bool result = !this.resolving;
			return result;
		}

		/// <summary>
		/// The copy keeps level, tag and key and starts with the resolving flag cleared.
		/// </summary>
		protected override OperandBase CreateCopy()
		{
			OperandBase copy = new SelectPlanBuilder.SyntheticColumn(this.GetLevel(), this.GetTag(), this.GetKey());
			return copy;
		}
	}
}
}
