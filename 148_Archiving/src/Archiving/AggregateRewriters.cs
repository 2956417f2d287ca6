/*
 * Rewrites the SELECT held by an AggregateStep into nested queries and parses relation lists. Each
 * rewriter reads the current statement from step.G() and returns a new QueryBlock, or null when
 * its preconditions fail. Most of them turn a single-table query into an inner query that the
 * outer query reads through an ObjectName built from the inner query. They then map the outer
 * references onto that source: IRewriter.H collects the referenced clauses, WiM.j builds a
 * clause-to-clause replacement map, and WiM.n applies it. ParseOptions and RewriteSettings hold
 * defaults, and RelationRef parses and prints "Name(Schema.Table)" entries.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlTypes;

using System.Windows.Forms;
using System.Globalization;

using System.Runtime.InteropServices;
using System.Linq;
#pragma warning disable 0067
#pragma warning disable 0168
#pragma warning disable 0169
#pragma warning disable 1591
namespace Archiving {
    /// <summary>
    /// Splits an aggregate query into an inner query and an outer query that combines its results,
    /// using a fixed table of aggregate names.
    /// </summary>
    internal class AggregateRewriteBase:Wil {
        /// <summary>
        /// Pairs each aggregate name with the name used in the outer query: COUNT with SUM, and
        /// SUM, MIN and MAX with themselves. The split passes it on only when mapAggregates is
        /// true; otherwise null goes in its place.
        /// </summary>
        static private KeyedStore<string, string> AggregateMap;
        static AggregateRewriteBase() {
            AggregateMap = new KeyedStore<string, string>();
            AggregateMap.e("COUNT", "SUM");
            AggregateMap.e("SUM", "SUM");
            AggregateMap.e("MIN", "MIN");
            AggregateMap.e("MAX", "MAX");
        }
        public AggregateRewriteBase(AggregateStep step):base(step) {
        }
        /// <summary>
        /// Returns false in every case, so this check never skips the rewriter.
        /// </summary>
        public override bool ShouldSkip() {
            bool skip = false;
            return skip;
        }

/// <summary>
/// Builds an outer ColumnSet that reads from an inner copy of query, or returns null when WiM.l
/// rejects the columns. The inner copy loses its start and end expressions and its P part. The
/// outer copy loses its uF and P parts and gets a fresh, empty column list. A second empty list,
/// projected, becomes the inner column list, and each later step fills or reads it. plainInner
/// picks kind P over kind A for the inner set.
/// </summary>
private static ColumnSet SplitAggregateQuery(AggregateStep step, ColumnNode query, bool mapAggregates, bool plainInner)
		{
			// The condition is read before the copies are changed, and it is rewritten at the end
			// against the final column lists.
			Condition condition = query.U();
			ColumnSet outer = new ColumnSet(query, false, ColumnSet.ColumnKind.A);
			ColumnSet inner = new ColumnSet(query, false, plainInner?(ColumnSet.ColumnKind.P):(ColumnSet.ColumnKind.A));
			inner.SetStartExpression(null);
			inner.SetEndExpression(null);
			inner.P(null);
			outer.uF(null);
			outer.P(null);
			string alias = query.t();
			string name = query.NN().X();
			// The derived source is named by the query's alias and statement name and wraps the
			// inner set. Every later replacement map points outer references at it.
			ObjectName source = ObjectName.U(alias).CS(inner).Cg(name).QT();
			outer.uv(source);
			BufferList<Clause> innerColumns = inner.NQ();
			BufferList<Clause> outerColumns = new BufferList<Clause>();
			outer.ua(outerColumns);
			BufferList<Clause> projected = new BufferList<Clause>();
			inner.ua(projected);

			// A false result aborts the whole split with null, and the caller then also returns
			// null.
			if (!WiM.l(step, innerColumns, source, outerColumns, projected, mapAggregates?(AggregateMap):(null), outer.GetArguments()))
			{
				return null;
			}
			// ProjectColumns empties the inner sort list and returns rewritten keys, so the sort
			// moves from the inner query to the outer one.
			BufferList<SortKey> sortKeys = DistinctProjectionRewriter.ProjectColumns(step, inner.GetColumns(), source, outerColumns, projected, mapAggregates ? AggregateMap : null, outer.GetArguments());
			outer.Bind(sortKeys);



			// With aggregate mapping, each inner order item is carried to the outer query.
			// Non-clause items pass unchanged. A clause whose D() matches no projected column's
			// U() is added to projected, unless some projected column is "*". The outer query then
			// refers to it by name.
			if (mapAggregates)
			{
				BufferList<Expression> items = inner.GetOrderItems();
				BufferList<Expression> outerItems = new BufferList<Expression>();
				foreach (Expression item in items)
				{
					if (!(item is Clause))
					{
						outerItems.Add(item);
						continue;
					}
					bool found = false;
					bool hasStar = false;
					Clause  clause = (Clause)item;
					foreach (Clause column in projected)
					{
						// Both flags are set in one pass over projected, and each is set at most
						// once.
						if (!found && NameUtil.O(column.U(), clause.D()))
						{
							found = true;
						}
						if (!hasStar && NameUtil.O(column.D(), "*"))
						{
							hasStar = true;
						}
					}
					if (!found)
					{
						if (!hasStar)
						{
							projected.Add((Clause)clause.Clone());
						}
						outerItems.Add(new ColumnExpression(clause.U()));
						continue;
					}
					outerItems.Add(clause);
				}
				// The outer query keeps the inner query's set-operation flag so its ordering
				// matches the inner shape.
				outer.V(outerItems, inner.HasSetOperation());
			}
			else
			{
				outer.V(new BufferList<Expression>(), false);
			}

			// With no condition there is nothing to rewrite, and the outer set is returned as
			// built.
			if (condition == null)
			{
				return outer;
			}
			Condition  rewritten = ImplicitColumnRewriter.RewriteQuery(step, condition, source, outerColumns, projected, mapAggregates ? AggregateMap : null, outer.GetArguments());
			// The rewritten condition goes to P when aggregates are mapped and to uF otherwise.
			if (mapAggregates)
			{
				outer.P(rewritten);
			}
			else
			{
				outer.uF(rewritten);
			}
			return outer;
		}

        /// <summary>
        /// Returns null for non-ColumnNode statements and for a ColumnSet. Aggregate items other
        /// than VisitorBase.l, and an empty or null aggregate list, fall back to the base rewrite.
        /// Otherwise the single-table query is split with mapping and a plain inner set. It is
        /// split a second time without mapping when the original had a condition or sort columns.
        /// </summary>
        protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree) {
            SqlStatement2 statement = step.G();
            if(!(statement is ColumnNode)) {
                return null;
            }
            if(statement is ColumnSet) {
                return null;
            }
            ItemList2<object> aggregates = step.w(ColumnKey.Aggregate);
            if(aggregates != null && aggregates.GetLength() != 0) {
                foreach(object item in aggregates) {
                    if(item != VisitorBase.l) {
                        return base.RewriteSelect(step, tree);
                    }
                }
                BufferList<ObjectName> tables = ((ColumnNode)(object)statement).D();
                ObjectName table = tables.L() > 0?tables.w(0):null;
                // Exactly one non-null table is required, and it must not satisfy nX().
                if(tables.L() != 1 || table == null || table.nX()) {
                    return null;
                }
                ColumnSet rewritten = SplitAggregateQuery(step, (ColumnNode)(object)statement, true, true);
                if(rewritten == null) {
                    return null;
                }
                // The test reads the original statement, not the first result.
                if((((ColumnNode)(object)statement).U() != null) || (((ColumnNode)(object)statement).GetColumns().L() > 0)) {
                    rewritten = SplitAggregateQuery(step, rewritten, false, false);
                    if(rewritten == null) {
                        return null;
                    }
                }
                // Only arguments whose U() starts with the fixed "HPC0123456789" prefix survive.
                // Arguments with a null U() are dropped.
                BufferList<Clause> kept = new BufferList<Clause>();
                foreach(Clause column in rewritten.GetArguments()) {
                    if(column.U() != null && column.U().StartsWith("HPC0123456789")) {
                        kept.Add(column);
                    }
                }
                rewritten.GetArguments().Clear();
                rewritten.GetArguments().A(kept);
                return rewritten;
            }
            return base.RewriteSelect(step, tree);
        }
      }
    /// <summary>
    /// Wraps a single-table query in an outer query that selects each inner column by name and
    /// reapplies the condition through the derived source.
    /// </summary>
    internal class ImplicitColumnRewriter:AggregateRewriteBase {
        public ImplicitColumnRewriter(AggregateStep step):base(step) {
        }

/// <summary>
/// WiM.n returns an Expression, and the cast relies on it giving back a Condition for a Condition
/// input.
/// </summary>
private static Condition ReplaceReferences(Condition condition, KeyedStore<Clause, Clause> replacements)
{
	Condition result = (Condition)WiM.n(condition, replacements);
	return result;
}

/// <summary>
/// Replaces implicit columns in place with a TableNode of the same name whose value is
/// AggregateCall.A(), and copies the source with Cd. Columns count as implicit when their
/// definition has an "implicit_item" entry. Nothing is replaced when every column is implicit, and
/// that includes an empty list. For example, 3 columns with 2 implicit give 2 ≠ 3, so both are
/// replaced. With all 3 implicit, none is replaced.
/// </summary>
protected static void MarkImplicitColumns(BufferList<Clause> columns, QueryTree tree)
{
	int implicitCount = 0;
	for (int i = 0; i < columns.L(); i++)
	{
		Clause column = columns.w(i);
		iqa source = column.M();
		if (source == null)
		{
			continue;
		}
		ColumnDefinition definition = source.O();
		if (definition == null)
		{
			continue;
		}
		// Columns without a source or a definition are not counted, so one such column is enough
		// to allow replacement.
		if (definition.LookupValue("implicit_item") != null)
		{
			implicitCount++;
		}
	}
	if (implicitCount == columns.L())
	{
		return;
	}
	ILogger logger = QueryExecModel.GetTracer(tree);
	for (int i = 0; i < columns.L(); i++)
	{
		Clause column = columns.w(i);
		iqa source = column.M();
		if (source == null)
		{
			continue;
		}
		ColumnDefinition definition = source.O();
		if (definition == null)
		{
			continue;
		}
		if (definition.LookupValue("implicit_item") == null)
		{
			continue;
		}
		Clause replacement = new TableNode(column.U(), new ParameterExpression(AggregateCall.A()), true);
		replacement.Cd(source);
		// Removing and then inserting at the same index keeps the list length and the loop index
		// in step.
		columns.RemoveAt(i);
		columns.c(i, replacement);
		logger.TE("Implicitly queried column replaced with NULL constant.", LogLevel.Verbose);
	}
}

/// <summary>
/// Returns null for a null condition. Otherwise it collects the clauses the condition references
/// among the step's WHERE items and maps them onto source with the given lists and aggregate map.
/// </summary>
public static Condition RewriteQuery(AggregateStep step, Condition condition, ObjectName source, BufferList<Clause> outerColumns, BufferList<Clause> innerColumns, KeyedStore<string, string> aggregateMap, BufferList<Clause> arguments)
{
	ItemList2<object> whereItems;
	if (condition == null)
	{
		return null;
	}
	whereItems = step.w(ColumnKey.Where);
	BufferList<Clause> referenced = new BufferList<Clause>();
	IRewriter.H(condition, whereItems, referenced, step, true);
	KeyedStore<Clause, Clause>  replacements = WiM.j(step, referenced, source, outerColumns, innerColumns, aggregateMap, arguments);
	Condition result = ReplaceReferences(condition, replacements);
	return result;
}

        /// <summary>
        /// Returns null unless the statement is a ColumnNode with exactly one table that does not
        /// satisfy nX(). The existing comment below covers the table test.
        /// </summary>
        protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree) {
            SqlStatement2 statement = step.G();
            if(!(statement is ColumnNode)) {
                return null;
            }
            BufferList<ObjectName> tables = ((ColumnNode)(object)statement).D();
            // A null or empty list, more than one table, or a nested first table stops the
            // rewrite.
            if(tables == null || tables.L() == 0 || tables.L() > 1 || tables.w(0).nX()) {
                return null;
            }
            // The outer query is cloned from the inner clone, so it starts with the same parts
            // before its uF, uv, order items and table list are cleared.
            ColumnNode inner = (ColumnNode)statement.Clone();
            ColumnNode outer = (ColumnNode)inner.Clone();
            outer.uF(null);
            outer.uv(null);
            outer.V(new BufferList<Expression>(), inner.HasSetOperation());
            outer.q(new BufferList<ObjectName>());
            // The inner query loses its start and end expressions, sort keys and P part. The outer
            // query keeps its start and end expressions.
            inner.SetStartExpression(null);
            inner.SetEndExpression(null);
            inner.Bind(new BufferList<SortKey>());
            inner.P(null);
            BufferList<Clause> innerColumns = inner.NQ();
            BufferList<Clause> outerColumns = new BufferList<Clause>();
            // Each outer column is a ColumnExpression that passes U() as both of its arguments,
            // one per inner column and in the same order.
            foreach(Clause column in innerColumns) {
                outerColumns.Add(new ColumnExpression(column.U(), column.U()));
            }
            outer.ua(outerColumns);
            Condition condition = outer.U();
            ItemList2<object> whereItems = step.w(ColumnKey.Where);



BufferList<Clause> referenced = new BufferList<Clause>();
			IRewriter.H(condition, whereItems, referenced, step, true);
            string name = tables.w(0).X();
			string alias = tables.w(0).H();
			// The source takes its alias from H() and its name from X() of the only table, and it
			// wraps the inner clone.
			ObjectName source = ObjectName.U(alias).CS(inner).Cg(name).QT();
			outer.uv(source);
			// No aggregate map is used here, and the argument list is a fresh one that is then
			// discarded.
			KeyedStore<Clause, Clause> replacements = WiM.j(step, referenced, source, outerColumns, innerColumns, null, new BufferList<Clause>());
			// Sets the list back on the inner query after WiM.j has used it.
			inner.ua(innerColumns);
			Condition rewritten = ImplicitColumnRewriter.ReplaceReferences(condition, replacements);
			outer.uF(rewritten);

			outer.P(null);

			// Implicit columns are replaced only in the inner list; the outer list still selects
			// them by name.
			ImplicitColumnRewriter.MarkImplicitColumns(innerColumns, tree);
			return outer;

        }
    }
    /// <summary>
    /// Moves the sort of a single-table query to an outer query, with no aggregate mapping.
    /// </summary>
    internal class DistinctProjectionRewriter:ImplicitColumnRewriter {
        public DistinctProjectionRewriter(AggregateStep step):base(step) {
        }

        public override bool ShouldSkip() {
            bool skip = false;
            return skip;
        }

/// <summary>
/// Rewrites each sort key's expression against the derived source and copies its other three values
/// into a new SortKey. It clears the input list, so callers must bind the returned list. Null or
/// empty input gives an empty list, and in that case the input is left as it is.
/// </summary>
public static BufferList<SortKey> ProjectColumns(AggregateStep step, BufferList<SortKey> sortKeys, ObjectName source, BufferList<Clause> outerColumns, BufferList<Clause> innerColumns, KeyedStore<string, string> aggregateMap, BufferList<Clause> arguments)
{
	BufferList<SortKey> result = new BufferList<SortKey>();
	if (sortKeys == null || sortKeys.L() == 0)
	{
		return result;
	}
	ItemList2<object> orderItems = step.w(ColumnKey.OrderBy);
	BufferList<Clause> referenced = new BufferList<Clause>();
	foreach (SortKey key in sortKeys)
	{
		// All references are collected first so that one replacement map serves every key.
		IRewriter.H(key.H(), orderItems, referenced, step, true);
	}
	KeyedStore<Clause, Clause> replacements = WiM.j(step, referenced, source, outerColumns, innerColumns, aggregateMap, arguments);
	foreach (SortKey key in sortKeys)
	{
		Expression expression = WiM.n(key.H(), replacements);
		SortKey projected = new SortKey(expression, key.n(), key.X(), key.U());
		result.Add(projected);
	}
	sortKeys.Clear();
	return result;
}

        protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree) {
            SqlStatement2 statement = step.G();
            if(!(statement is ColumnNode)) {
                return null;
            }
            BufferList<ObjectName> tables = ((ColumnNode)(object)statement).D();
            ObjectName table = tables.L() > 0?tables.w(0):null;
            if(tables.L() != 1 || table == null || table.nX()) {
                return null;
            }
            ObjectName statementName = statement.NN();
            // The slicing mode is looked up by the statement's name cast to ColumnKey. Only a
            // full-mode SlicingMode builds the inner set with the true flag and kind A.
            object mode = step.P((global::ColumnKey)statementName);
            ColumnSet outer = new ColumnSet((ColumnNode)(object)statement);
            ColumnSet inner = (mode is SlicingMode) && ((SlicingMode)mode).IsFullMode()?new ColumnSet((ColumnNode)(object)statement, true, ColumnSet.ColumnKind.A):new ColumnSet((ColumnNode)(object)statement);
            inner.SetStartExpression(null);
            inner.SetEndExpression(null);
            outer.uF(null);
            outer.P(null);
            outer.V(new BufferList<Expression>(), inner.HasSetOperation());
            string alias = statement.t();
            string name = statement.NN().X();
            ObjectName source = ObjectName.U(alias).CS(inner).Cg(name).QT();
            outer.uv(source);
            BufferList<Clause> innerColumns = inner.NQ();
            BufferList<Clause> outerColumns = new BufferList<Clause>();
            outer.ua(outerColumns);
            BufferList<Clause> projected = new BufferList<Clause>();
            inner.ua(projected);
            // If WiM.l rejects the columns, the rewrite stops with null before any sort keys are
            // moved.
            if(!WiM.l(step, innerColumns, source, outerColumns, projected, null, outer.GetArguments())) {
                return null;
            }
            BufferList<SortKey> sortKeys = ProjectColumns(step, inner.GetColumns(), source, outerColumns, projected, null, outer.GetArguments());
            outer.Bind(sortKeys);
            ImplicitColumnRewriter.MarkImplicitColumns(projected, tree);
            return outer;
        }
      }
    /// <summary>
    /// Wraps a clone of the statement in a generated outer query and moves its start expression,
    /// and when no limit item exists, its end expression, to that wrapper.
    /// </summary>
    internal class ConstantSubqueryRewriter:DistinctProjectionRewriter {
        public ConstantSubqueryRewriter(AggregateStep step):base(step) {
        }

/// <summary>
/// True when TableNode.q accepts the call's D(). Otherwise the test recurses into arguments that
/// are themselves FunctionCalls; other arguments are not inspected.
/// </summary>
private static bool ReferencesSpecialTable(FunctionCall call)
{
	if (global::TableNode.q(((Clause)(call)).D()))
	{
		return true;
	}
	foreach (Expression argument in call.b())
	{
		if (!(argument is FunctionCall))
		{
			continue;
		}
		if (ReferencesSpecialTable((FunctionCall) argument))
		{
			return true;
		}
	}
	return false;
}

/// <summary>
/// Returns true for an empty list. Only columns that are FunctionCalls can make it false.
/// </summary>
private static bool HasNoSpecialCalls(BufferList<Clause> columns)
{
	foreach (Clause column in columns)
	{
		if (!(column is FunctionCall))
		{
			continue;
		}
		if (ReferencesSpecialTable((FunctionCall) column))
		{
			return false;
		}
	}
	return true;
}

        /// <summary>
        /// Returns false in every case, so this check never skips the rewriter.
        /// </summary>
        public override bool ShouldSkip() {
            bool skip = false;
            return skip;
        }

protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree)
{
	SqlStatement2 statement = step.G();
	if (!(statement is ColumnNode))
	{
		return null;
	}
	ColumnNode query = (ColumnNode)(step.G().Clone());
	Expression endExpression = query.GetEndExpression();
	Expression startExpression = query.GetStartExpression();
	// The end expression stays on the inner query only when one exists and the step has no Limit
	// item.
	bool keepEnd = (endExpression != null) && (step.w(ColumnKey.Limit) == null);
	// The start expression always leaves the inner query and is passed to the wrapper instead.
	query.SetStartExpression(null);
	if (!keepEnd)
	{
		query.SetEndExpression(null);
		ObjectName name = statement.NN();
		object mode = step.P((global::ColumnKey)name);
		if ((mode is SlicingMode) && ((SlicingMode)(mode)).IsFullMode())
		{
			// The inner query is collapsed only when it has no end, ordering, sort columns, NE
			// part, condition or special calls, and Nu is false. A null startExpression is not
			// recorded.
			bool simple = (!query.Nu() && (endExpression == null) && ((query.GetOrderItems() == null) || (query.GetOrderItems().L() == 0)) && ((query.GetColumns() == null) || (query.GetColumns().L() == 0)) && (query.NE() == null && query.U() == null) && HasNoSpecialCalls(query.NQ()));
			if (simple)
			{
				// The collapsed form needs a null endExpression, so when this branch runs the
				// wrapper's end is set to null.
				query = new ColumnSet(query, true, ColumnSet.ColumnKind.A);
				if (startExpression != null)
				{
					tree.Rx(query.NN(), (Expression)(startExpression.Clone()));
				}
			}
		}
	}
	// The alias comes from IRewriter.c on a fixed seed. The wrapper is built around the possibly
	// collapsed query with the original start expression.
	string  alias = IRewriter.c("mq1234567890");
	ColumnNode wrapper = IRewriter.e(query, alias, startExpression);
	if (!keepEnd)
	{
		wrapper.SetEndExpression(endExpression);
	}
	return wrapper;
}
      }
    /// <summary>
    /// Splits the SELECT list so that columns built from selected items are computed in an inner
    /// query, while the selected items stay in the outer query.
    /// </summary>
    internal class NestedQueryExpander:IRewriter {
        public NestedQueryExpander(AggregateStep step):base(step) {
        }

/// <summary>
/// Returns null when the step has no SelectList items or the statement is a LimitNode. Otherwise it
/// returns a kind-P ColumnSet over the wrapper, with the non-self references added to its
/// arguments.
/// </summary>
protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree)
{
	ItemList2<object> selected = step.w(ColumnKey.SelectList);
	if ((selected != null) && (!selected.IsEmpty()))
	{
		if ((step.G() is LimitNode))
		{
			return null;
		}
		IRewriter.Yu references = GroupReferencedColumns(step, selected);
		BufferList<Clause> columns = step.G().NQ();
		BufferList<Clause> innerColumns = new BufferList<Clause>();
		BufferList<Clause> extraColumns = new BufferList<Clause>();
		// The inner kind-S set starts with an empty column list, which the loop fills.
		ColumnNode inner = new ColumnSet((ColumnNode)(step.G().Clone()), true, ColumnSet.ColumnKind.S);
		inner.ua(innerColumns);
		string alias = IRewriter.c("mq1234567890");
		ColumnNode outer = IRewriter.e(inner, alias, (Expression)null);
		BufferList<Clause> outerColumns = outer.NQ();

		foreach (Clause column in columns)
		{
			// A column that is itself a selected item goes straight to the outer list.
			if (selected.Contains(column))
			{
				outerColumns.Add(column);
				continue;
			}
			BufferList<Clause> referenced = references.K(column);
			// A column with no entry in the grouping is copied to the inner list unchanged.
			if (referenced == null)
			{
				innerColumns.Add((Clause)(column.Clone()));
				continue;
			}
			bool isSelf = false;
			// Every reference goes to the inner list, and references other than the column itself
			// also go to extraColumns. The column goes to the outer list only when it is not among
			// its own references.
			foreach (Clause reference in referenced)
			{
				if (reference != column)
				{
					extraColumns.Add(reference);
				}
				else
				{
					isSelf = true;
				}
				innerColumns.Add(reference);
			}
			if (!isSelf)
			{
				outerColumns.Add(column);
			}
		}
		// An empty inner list is filled from the first base table found. The outer list is rebuilt
		// from the distinct clause items of SelectList, in their first-seen order.
		bool emptyInner = innerColumns.e();
		if (emptyInner)
		{
			ILogger logger = QueryExecModel.GetTracer(tree);
			logger.TE("Mocking with nested query having an empty SELECT list.", LogLevel.Verbose);
			outerColumns.Clear();
			ObjectName table = FindFirstBaseTable(inner.D());
			if (table != null)
			{
				BufferList<Clause> expanded = KeyBuilder.V(step.P(), table);
				innerColumns.A(expanded);
				// The listing of expanded columns is logged only when expansion gave columns and
				// the tracer is not a Wkx.
				if (!(logger is Wkx) && (expanded != null) && (!expanded.e()))
				{
					DriverProvider provider = DriverProvider.Qm();
					HtmlWriter message = new HtmlWriter("Empty SELECT list is expanded implicitly with:\"\n");
					foreach (Clause expandedColumn in expanded)
					{
						message.pF("\t\tSqlColumn: ").pF(provider.e(expandedColumn));
						message.pF("\n");
					}
					logger.TE(message.ToString(), LogLevel.Verbose);
				}
			}
			HashSet<object> added = new HashSet<object>();
			foreach (object item in selected)
			{
				if ((item is Clause) && (!added.Contains(item)))
				{
					outerColumns.Add((Clause)item);
					added.Add(item);
				}
			}
		}
		ColumnSet result = new ColumnSet(outer, false, ColumnSet.ColumnKind.P);
		result.GetArguments().A(extraColumns);
		return result;
	}
	return null;
}

/// <summary>
/// Returns the name itself when nl() is true, or when nX() is true and nn() is false. When nX() and
/// nn() are both true, it recurses into U().I(). When nd() is true, it recurses into K(). A failed
/// nested search falls through to the nd() test, and the result is null when nothing matches or the
/// name is null, ni() or nH().
/// </summary>
private static ObjectName FindBaseTable(ObjectName name)
		{
			if (name == null || name.ni() || name.nH())
			{
				return null;
			}
			if (name.nl())
			{
				return name;
			}
			if (name.nX())
			{
				if (name.nn())
				{
					ObjectName nested = NestedQueryExpander.FindBaseTable(name.U().I());
					if (nested != null)
					{
						return nested;
					}
				}
				else
				{
					return name;
				}
			}
			if (name.nd())
			{
				ObjectName joined = NestedQueryExpander.FindBaseTable(name.K());
				if (joined != null)
				{
					return joined;
				}
			}
			return null;
		}

/// <summary>
/// Scans in list order and returns the first name that yields a base table. A null list gives null.
/// </summary>
private static ObjectName FindFirstBaseTable(BufferList<ObjectName> names)
{
	if (names == null)
	{
		return null;
	}
	foreach (ObjectName name in names)
	{
		ObjectName table = NestedQueryExpander.FindBaseTable(name);
		if (table != null)
		{
			return table;
		}
	}

	return null;
}


/// <summary>
/// Stores, for every statement column, the list of selected items it references. The list may be
/// empty, because an entry is added for every column.
/// </summary>
private IRewriter.Yu GroupReferencedColumns(AggregateStep step, ItemList2<object> selected)
		{
			Yu groups = new Yu();
			foreach (Clause column in step.G().NQ())
			{
				BufferList<Clause> referenced = new BufferList<Clause>();
				IRewriter.H(column, selected, referenced, step, true);
				groups.c(column, referenced);
			}
			return groups;
		}
      }
    /// <summary>
    /// Extends the constant-subquery wrapper so that its inner start expression is set from the
    /// outer start and end positions.
    /// </summary>
    internal class ZeroOffsetRewriter:ConstantSubqueryRewriter {
        public ZeroOffsetRewriter(AggregateStep step):base(step) {
        }
protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree)
{
	ColumnNode query = (ColumnNode)(base.RewriteSelect(step, tree));
	if (query == null)
	{
		return null;
	}
	// A start expression that is a ParameterExpression, with no Offset item in the step, is left
	// as it is.
	Expression start = query.GetStartExpression();
	bool isParameter = (start is ParameterExpression) && (step.w(ColumnKey.Offset) == null);
	if (!isParameter)
	{
		int end = query.EndPosition();
		int position = query.StartPosition();
		// The inner start is set only for a non-negative start and a positive end. For example,
		// StartPosition 20 and EndPosition 10 give an inner start of 30.
		if (position > -1 && end > 0)
		{
			position += end;
			ParameterExpression limit = new ParameterExpression(new AggregateCall(11, position, (Settings)(null)));
			// The inner query is reached through the wrapper's statement name, and only its start
			// expression is replaced.
			ColumnNode inner =(ColumnNode)(query.NN().t());
			inner.SetStartExpression(limit);
		}
	}
	return query;
}
      }
    /// <summary>
    /// Moves function-call columns that reference aliased columns into an inner query and rewrites
    /// them in the outer query to read those values by alias.
    /// </summary>
    internal class AliasOrderRewriter:IRewriter {
        public AliasOrderRewriter(AggregateStep step):base(step) {
        }
protected override QueryBlock RewriteSelect(AggregateStep step, QueryTree tree)
{
	// Returns null when the step has no Alias items, when the statement is a LimitNode, or when no
	// column was rewritten.
	ItemList2<object> aliased = step.w(ColumnKey.Alias);
	if (aliased == null || aliased.GetLength() == 0)
	{
		return null;
	}
	SqlStatement2 statement = step.G();
	if (statement is LimitNode)
	{
		return null;
	}
	BufferList<Clause> columns = statement.NQ();
	BufferList<Clause> innerColumns = new BufferList<Clause>();
	BufferList<Clause> extraColumns = new BufferList<Clause>();
	BufferList<Clause> outerColumns = new BufferList<Clause>();
	string alias = IRewriter.c("mq1234567890");
	foreach (Clause column in columns)
	{
		if (!(column is FunctionCall))
		{
			innerColumns.Add((Clause)(column.Clone()));
			continue;
		}
		// A new collector is used for each column because CollectFrom appends to the collector's
		// own list.
		BufferList<Clause> referenced = new ReferencedColumnCollector(step).CollectFrom(column);
		// Columns with no references, or not among the aliased items, are copied to the inner list
		// unchanged.
		if (referenced == null || referenced.L() == 0 || (!(aliased.Contains(column))))
		{
			innerColumns.Add((Clause)(column.Clone()));
			continue;
		}
		Clause substituted = column;
		bool changed = false;
		foreach (Clause reference in referenced)
		{
			extraColumns.Add(reference);
			// Each FunctionCall reference is replaced in the column by the alias-qualified column.
			// A column reaches the outer list only when at least one such replacement happened.
			if (reference is FunctionCall)
			{
				changed = true;
				substituted = new AliasSubstituter(reference, alias).Substitute(substituted);
			}
			innerColumns.Add(reference);
		}
		if (changed)
		{
			outerColumns.Add(substituted);
		}
	}
	if (outerColumns.L() == 0)
	{
		return null;
	}
	// The inner query is a clone that has gone through the two alias normalization rules, so it no
	// longer depends on the outer query's aliases.
	ColumnNode inner = NormalizeAliases(step, (ColumnNode)(statement.Clone()));
	inner = new ColumnSet(inner, true, ColumnSet.ColumnKind.S);
	inner.ua(innerColumns);
	ColumnNode outer = IRewriter.j(inner, alias, null, outerColumns);
	ColumnSet result = new ColumnSet(outer, false, ColumnSet.ColumnKind.P);
	result.GetArguments().A(extraColumns);
	return result;
}

/// <summary>
/// Runs RewriteVisitor with two named rules, ReplaceAliasInOrderBy and ReplaceAliasInHaving, and
/// casts the result back to ColumnNode.
/// </summary>
private static ColumnNode NormalizeAliases(AggregateStep step, ColumnNode query)
{

    string[] rules = new string[2];
    rules[0] = "ReplaceAliasInOrderBy";
    rules[1] = "ReplaceAliasInHaving";

    NormalizationRules normalization = NormalizationRules.j(rules);
    RewriteVisitor visitor = new RewriteVisitor();
    ColumnNode normalized = (ColumnNode)(visitor.iF(normalization, query, step.P()));
    return normalized;
}

/// <summary>
/// Collects matching function calls below the root expression without descending into them.
/// </summary>
private sealed class ReferencedColumnCollector : ExpressionRewriter2
	{
		private readonly AggregateStep step;
		/// <summary>
		/// depth is reset for each CollectFrom and increases on every visited node. Because it is
		/// never reduced, depth &gt; 1 means any node after the root.
		/// </summary>
		private int depth = 0;
		private readonly BufferList<Clause> columns = new BufferList<Clause>();
		public ReferencedColumnCollector(AggregateStep currentStep)
		{
			step = currentStep;
		}
		public BufferList<Clause> CollectFrom(Expression expression)
		{
			depth = 0;
			VisitNode(expression);
			return columns;
		}
		protected override Expression VisitNode(Expression expression)
		{
			depth++;
			// ColumnWrapper nodes are returned as they are, and their contents are not visited.
			if (expression is ColumnWrapper)
			{
				return expression;
			}
			if (expression is FunctionCall)
			{
				ColumnMatch match = IRewriter.A((FunctionCall)(expression), step);
				if (match != null && match.Sl())
				{
					// The root call is excluded, so a column never collects itself.
					if (depth > 1)
					{
						columns.Add((Clause)(expression));
					}
					return expression;
				}
			}
			return base.VisitNode(expression);
		}
	}
/// <summary>
/// Replaces one clause, matched by reference identity, with a ColumnExpression on the alias named
/// by the clause's U().
/// </summary>
private sealed class AliasSubstituter : ExpressionRewriter2
	{
		private readonly Clause target;
		private readonly string alias;
		public AliasSubstituter(Clause column, string tableAlias)
		{
			target = column;
			alias = tableAlias;
		}
		public Clause Substitute(Clause column)
		{
			Clause result = VisitNode(column);
			return result;
		}
		protected override Clause VisitNode(Clause column)
		{
			if (column == target)
			{
				return new ColumnExpression(ObjectName.U(alias).QT(), column.U());
			}
			return base.VisitNode(column);
		}
	}
}

    internal class OrderRewriterA:WiM {
        public OrderRewriterA(AggregateStep step):base(step) {
        }
      }
    internal class OrderRewriterB:WiM {
        public OrderRewriterB(AggregateStep step):base(step) {
        }
      }
    internal class OrderRewriterC:WiM {
        public OrderRewriterC(AggregateStep step):base(step) {
        }
      }
    /// <summary>
    /// Holds parse option fields with defaults.
    /// </summary>
    class ParseOptions {

        /// <summary>
        /// The mode values are mutable statics shared by all instances.
        /// </summary>
        public static Int32 ModeDefault = 0;
        public static Int32 ModeRaw = 1;
        public static Int32 ModeStrict = 2;
        /// <summary>
        /// -1 is the default for SourceIndex and Port, and TimeoutSeconds defaults to 60.
        /// </summary>
        public Int32 SourceIndex = -1;
        public String Name = null;
        public String Description = null;
        public String Alias = null;
        public String Prefix = null;
        public String Suffix = null;
        public String Title = null;
        public Int32 TimeoutSeconds = 60;
        public Int32 Port = -1;
        public String Host = null;
        public String UserName = null;
        public String Password = null;
        public String Database = null;
        public String Charset = null;
        public String Culture = null;
        public String Locale = null;
        public String Identifier = null;
        public ParseOptions() {
        }
    }
      /// <summary>
      /// Holds rewrite settings; most text fields default to an empty string.
      /// </summary>
      sealed class RewriteSettings {
            public Boolean IsFlagged;
            public Boolean IsLocked;
            public String RootName = null;
            public String HeaderText = "";
            public String FooterText = "";
            public String Wildcard = "*";
            public String Separator = "";
            public Boolean IsEnabled = false;
            public String FilterText = "";
            public String OrderText = "";
            public String DefaultValue = "";
            public String NameText = "";
            public String MessageText = "";
            public String QualifierText = "";
            public String IndexText = "";
            public String CommentText = "";
            public String PrefixText = "";
            public String EmptyText = "";
            public String WhereText = "";
            public CookieCollection Options = new CookieCollection();
            public Boolean IsTracing = true;
            public Boolean IsBuffered = true;
            public Boolean IsVerbose = false;
            public Boolean IsStrict = false;
            public Boolean IsCaseSensitive = false;
            public Boolean IsAnsi = false;
            /// <summary>
            /// MaxDepth defaults to -1, and IsTracing and IsBuffered default to true.
            /// </summary>
            public Int32 MaxDepth = -1;
            public ConnectionSettings TypeMap = new ConnectionSettings();
        }
      /// <summary>
      /// One relation entry: Kind 0 marks a starred entry, and HasAtPrefix records a leading "@".
      /// </summary>
      sealed class RelationRef {
            public Int32 Kind = 0;
            public Boolean HasAtPrefix;
            public override String ToString() {
            	HtmlWriter builder = new HtmlWriter();
				if (Kind == 0)
				{
					builder.pF("*");
				}
				if (this.HasAtPrefix)
				{
					builder.pF("@");
				}
				builder.pF(this.Name).pF("(");
				builder.pF(this.Schema).pF(".").pF(this.Table);
				builder.pF(")");
				return builder.ToString();
            }

/// <summary>
/// Parses entries separated by "|" in the form [*][@]Name(Schema.Table). Empty text throws
/// LogException. A null or empty split gives null. Entries whose "(" is not after the first
/// character, or whose ")" is not after "(", are skipped.
/// </summary>
public static ValueList<RelationRef> ParseRelations(string text)
{
	if (StringUtil.lS(text))
	{
		throw new LogException("Parse", "The relationship can not be empty");
	}
	string[] parts = StringUtil.Wh(text, true, "|");
	if (parts == null || parts.Length <= 0)
	{
		return null;
	}
	ValueList<RelationRef> relations = new ValueList<RelationRef>();
	string[] array = parts;
	for (int i = 0; i < array.Length; i++)
	{
		string part = array[i];
		int open = part.IndexOf("(");
		int close = part.IndexOf(")");
		if (open > 0 && close > open)
		{
			RelationRef relation = new RelationRef();
			string name = "";
			int kind;
			// A leading "*" sets Kind 0 and leaves it out of the name; any other entry gets Kind
			// 1.
			if (part.StartsWith("*"))
			{
				kind = 0;
				name = StringHelper.b(part, 1,open);
			}
			else
			{
				kind = 1;
				name = StringHelper.b(part, 0, open);
			}
			// The "@" is checked after the "*" is removed, so "*@x(...)" gives HasAtPrefix true
			// and Name "x".
			if (name.StartsWith("@"))
			{
				relation.HasAtPrefix = true;
				name = StringHelper.e(name, 1);
			}
			relation.Name = name;
			relation.Kind = kind;
			part = StringHelper.b(part, open + 1, close);
			if (!StringUtil.lS(part))
			{
				string[] qualified = StringUtil.Wh(part, true, ".");
				// Schema and Table are set only when the text inside the parentheses splits into
				// exactly two parts; otherwise they stay "".
				if (qualified.Length == 2)
				{
					relation.Schema = qualified[0];
					relation.Table = qualified[1];
				}
			}
			relations.Add(relation);
		}
	}
	return relations;
}
            public String Name = "";
            public String Label = "";
            public String Schema = "";
            public String Table = "";
      }
}

#pragma warning restore 0067
#pragma warning restore 0168
#pragma warning restore 0169
#pragma warning restore 1591
