/*
 * Rewrites column references when a derived table is folded into its outer query, and decides how
 * table references may be reshaped or pushed down. TargetColumnRewriter replaces an outer column
 * that names an item of the subquery's select list with that item. Before doing so it passes the
 * item through AggregateRewriter2, so the item's own columns are qualified with the subquery
 * alias. AggregateRewriter2 hands routine-valued items back to TargetColumnRewriter, so the two
 * recurse into each other, and both read only the QueryField given at construction, whose nested
 * query supplies the list searched by name. ReservedNamePolicy copies a QueryField according to
 * its reference kind and answers the pushdown questions, with an optional identifier check for
 * parent references.
 */
namespace QueryEngine
{
internal sealed class TargetColumnRewriter : IColumnMatcher
{
	private readonly QueryField target;

	public TargetColumnRewriter(QueryField b)
	{
		this.target = b;
	}

	/// <summary>
	/// Matches only ResultColumn nodes that are unqualified or qualified with the target's alias,
	/// and whose column name equals the name of some item in the nested query's GetTableSources
	/// list; c is not consulted.
	/// </summary>
	public bool IsMatch(ExpressionBase b, ExpressionBase c)
	{
        bool matches = b is ResultColumn;
        if (!matches)
        {
            return false;
        }
		//	ensure tablespec		
        ResultColumn column = (ResultColumn)b;
        matches = column.GetTable() == null || StringUtil.AreEqual(column.GetTable().GetAlias(), target.GetAlias());
        if (!matches)
        {
            return false;
        }
        // ensure that the column belongs to the current workspace
        using (ItemSequence<ColumnBase> items = target.GetNestedQuery().GetTableSources().Enumerate())
        {
            while (items.MoveNext())
            {
                ColumnBase item = items.Current;
                matches = StringUtil.AreEqual(column.GetColumnName(), item.GetName());
                if (matches)
                {
                    return true;
                }
            }
        }
        return false;
    }

	/// <summary>
	/// Looks up the first inner item whose name equals the column name and builds a new expression
	/// from it. The table alias is not checked again here, so this relies on IsMatch having
	/// filtered the node. A node that is not a ResultColumn, or a name with no inner item, comes
	/// back unchanged.
	/// </summary>
	public ExpressionBase Rewrite(ExpressionBase b, ExpressionBase c)
	{
        bool matches = b is ResultColumn;
        if (!matches)
        {
            return b;
        }
        ResultColumn column = (ResultColumn)b;
        ColumnBase found = null;
        using (ItemSequence<ColumnBase> items = target.GetNestedQuery().GetTableSources().Enumerate())
        {
            while (items.MoveNext())
            {
                ColumnBase item = items.Current;
                matches = StringUtil.AreEqual(column.GetColumnName(), item.GetName());
                if (matches)
                {
                    found = item;
                    break;
                }
            }
        }
        matches = null == found;
        if (matches)
        {
            return b;
        }
        // The inner item is itself rewritten so that its column references carry the target's
        // alias before it replaces the outer column.
        ColumnBase replaced = (ColumnBase)TreeRewriter.ReplaceSubtree(found, null, new AggregateRewriter2(target));
        ResultColumn original = (ResultColumn)b;
        // When the nested query has index items, the source table is the inner item's own table;
        // otherwise the outer column's table is kept.
        QueryField table = target.GetNestedQuery().GetIndexItems().Size() > 0 ? found.GetTable() : original.GetTable();
        // With no c, the new expression takes the outer column's name as its alias, so the output
        // name stays the same; with a c, no alias is set.
        return new ExpressionBuilder().WithOperand(replaced).WithSourceTable(table).WithAlias(c != null ? null : column.GetName()).Build();
    }
}

internal sealed class AggregateRewriter2 : IColumnMatcher
{
    private readonly QueryField target;

    public AggregateRewriter2(QueryField b)
    {
        this.target = b;
    }

    /// <summary>
    /// Created on first need and then reused for every later routine-valued item.
    /// </summary>
    private TargetColumnRewriter columnRewriter;

    public bool IsMatch(ExpressionBase b, ExpressionBase c)
    {
        // True for ResultColumn nodes, except a ColumnProjection whose c is a routine named COUNT,
        // which is left untouched.
        return !(b is ColumnProjection && c is RoutineReference && StringUtil.AreEqual("COUNT", ((RoutineReference)c).GetRoutineName())) && b is ResultColumn;
	}
	
	public ExpressionBase Rewrite(ExpressionBase b, ExpressionBase c)
	{
        // When the nested query has index items, no qualification is done and the node is returned
        // as is.
        if (target.GetNestedQuery().GetIndexItems().Size() > 0)
        {
            return b;
        }
        //	ensure tablespec		
        ResultColumn column = (ResultColumn)b;
        // With a c, the node is wrapped with the target alias as its source table and no lookup is
        // made.
        if (c != null)
        {
            return new ExpressionBuilder().WithOperand(b).WithSourceTable(new QueryField(target.GetAlias())).Build();
        }
        using (ItemSequence<ColumnBase> items = target.GetNestedQuery().GetTableSources().Enumerate())
        {
            while (items.MoveNext())
            {
                ColumnBase item = items.Current;
                if (StringUtil.AreEqual(column.GetName(), item.GetName()))
                {
                    // A routine-valued inner item hands the node to TargetColumnRewriter, which
                    // swaps that routine in. A plain item is returned qualified with the target
                    // alias, and a name with no inner item is qualified as it stands.
                    if (item is RoutineReference)
                    {
                        if (columnRewriter == null)
                        {
                            columnRewriter = new TargetColumnRewriter(target);
                        }
                        return TreeRewriter.ReplaceSubtree(b, c, columnRewriter);
                    }
                    else
                    {
                        return new ExpressionBuilder().WithOperand(item).WithSourceTable(new QueryField(target.GetAlias())).Build();
                    }
                }
            }
        }
        return new ExpressionBuilder().WithOperand(b).WithSourceTable(new QueryField(target.GetAlias())).Build();
    }
}

internal sealed class ReservedNamePolicy : ColumnFilter
{
    private bool checkNames = false;
	public ReservedNamePolicy(bool b)
	{
		this.checkNames = b;
	}

	/// <summary>
	/// Builds a fresh QueryField holding only the parts that apply to the reference kind. Table and
	/// View copy schema, table, column name and alias; Parent copies alias and parent field;
	/// Subquery copies nested query and alias; any other kind keeps column name and alias.
	/// </summary>
	public QueryField Reshape(QueryField b, RefKind c)
	{
		QueryField d;
        if (RefKind.Table == c)
        {
            d = new QueryField(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), b.GetAlias());
        }
        else
        {
            if (RefKind.Parent == c)
            {
                d = new QueryField(b.GetAlias(), b.GetParentField());
            }
            else
            {
                if (RefKind.Subquery == c)
                {
                    d = new QueryField(b.GetNestedQuery(), b.GetAlias());
                }
                else
                {
                    if (RefKind.View == c)
                    {
                        d = new QueryField(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), b.GetAlias());
                    }
                    else
                    {
                        d = new QueryField(b.GetColumnName(), b.GetAlias());
                    }
                }
            }
        }
		return d;
    }
    /// <summary>
    /// Pushdown is refused for a parent reference with an invalid alias when checkNames is set, for
    /// any Function reference, and for a field with a group spec whose alias is not different.
    /// Every other case is allowed.
    /// </summary>
    public bool AllowsPushdown(QueryField b, RefKind c)
    {
        if (RefKind.Parent == c && checkNames && IsInvalidIdentifier(b.GetAlias()))
        {
            return false;
        }
        if (RefKind.Function == c)
        {
            return false;
        }
        if (b.HasGroupSpec() && !b.HasDifferentAlias())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Blocks only in the parent-reference case with checking on, the same test that makes
    /// AllowsPushdown refuse.
    /// </summary>
    public bool BlocksPushdown(QueryField b, RefKind c)
    {
        if (RefKind.Parent == c && checkNames && IsInvalidIdentifier(b.GetAlias()))
        {
            return true;
        }
        return false;
    }
    private static bool IsInvalidIdentifier(string b)
    {
        bool invalid = !ColumnRefHelper.IsValidIdentifier(b);
        return invalid;
    }
}
}
