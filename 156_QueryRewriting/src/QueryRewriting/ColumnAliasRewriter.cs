/*
 * Rewrites column references in the select list and the GROUP BY clause of the query reached from
 * the command. The constructor fills selectColumns and aliasedColumns once from the command's
 * columns. RewriteExpression then matches each reference against those lists. RewriteList and
 * RewriteOrderBy send their items through RewriteExpression and rebuild an item only when a
 * different object comes back.
 */
namespace QueryRewriting
{
/// <summary>
/// Resolves select-list aliases used in GROUP BY (ORDER BY column references are left as they are),
/// and points select column references at the matching select columns.
/// </summary>
internal class ColumnAliasRewriter : SqlTreeRewriter
{
/// <summary>
/// When true, the DebugSettings.t step is skipped for select and GROUP BY references, but GROUP BY
/// names are still matched against aliasedColumns.
/// </summary>
private readonly bool disableResolution;
/// <summary>
/// Holds ColumnReference and ColumnAlias entries; AliasedColumn entries go to aliasedColumns, and
/// any other column type lands in neither list.
/// </summary>
private ExpressionList<Expression2> selectColumns;
private ExpressionList<AliasedColumn> aliasedColumns;
private ICommandText command;
public ColumnAliasRewriter(ICommandText command, bool disableResolution)
{
this.disableResolution = disableResolution;
this.command = command;
// The lists are built only here, so later changes to the command's columns are not seen by this
// rewriter.
this.CollectSelectColumns();
}
private void CollectSelectColumns()
{
selectColumns = new ExpressionList<Expression2>();
aliasedColumns = new ExpressionList<AliasedColumn>();
using (ListEnumerator<Expression2> enumerator = command.c().Th().c())
{
while (enumerator.MoveNext())
{
Expression2 column = enumerator.Current;
if (column is ColumnReference)
{
selectColumns.Add(column);
}
else if (column is AliasedColumn)
{
aliasedColumns.Add((AliasedColumn)column);
}
else if (column is ColumnAlias)
{
selectColumns.Add(column);
}
}
}
}
private bool IsResolutionEnabled()
{
return !this.disableResolution;
}
protected override Expression2 RewriteExpression(Expression2 expression)
{
// The rewrite runs only when contextStack.U() is true or the u of contextStack.A() is
// ResolveMode.Root; otherwise the expression is returned unchanged.
if (!(contextStack.U() || contextStack.A().u == ResolveMode.Root))
{
return expression;
}
if (expression is ColumnReference)
{
if (clauseKind == ResolveMode.Select)
{
if (this.IsResolutionEnabled())
{
expression = DebugSettings.t(expression, selectColumns);
}
}
else if (clauseKind == ResolveMode.GroupBy)
{
// In GROUP BY, the name is first matched against aliased select columns. A candidate must pass
// A(), and StringUtil2.uQ must accept its t() against the reference's F(). The first match wins.
bool found = false;
AliasedColumn match = null;
if (expression is ColumnReference)
{
using (ListEnumerator<AliasedColumn> enumerator = aliasedColumns.c())
{
while (enumerator.MoveNext())
{
AliasedColumn candidate = enumerator.Current;
if (candidate.A() && StringUtil2.uQ(candidate.t(), expression.F()))
{
found = true;
match = candidate;
break;
}
}
}
}
// On a match, a new node is built from the match's parts rather than reusing it. The
// AggregateWithContext form also carries its own A() value.
if (found)
{
if (match is AggregateWithContext)
{
expression = new AggregateWithContext(((Expression2)match).F(), match.U(), match.F(), ((AggregateWithContext)match).A());
}
else
{
expression = new AliasedColumn(((Expression2)match).F(), match.U(), match.F());
}
}
else if (this.IsResolutionEnabled())
{
expression = DebugSettings.t(expression, selectColumns);
if (expression.A())
{
// StripAlias runs only when resolution produced an expression whose A() is true.
expression = StripAlias(expression);
}
}
}
}
return expression;
}
protected override OrderItem RewriteOrderBy(OrderItem item)
{
if (clauseKind == ResolveMode.OrderBy && item.X() is Expression2)
{
Expression2 original = (Expression2)item.X();
Expression2 rewritten = this.RewriteExpression((Expression2)item.X());
// The objects are compared by reference, so an unchanged item keeps its identity.
if ((object)original != (object)rewritten)
{
item = new OrderItem(rewritten, item.b(), item.p(), item.G());
}
}
return item;
}
/// <summary>
/// If no item changed, the original list object is returned, so callers can detect a change by
/// reference.
/// </summary>
protected override ExpressionList<T> RewriteList<T>(ExpressionList<T> list)
{
ExpressionList<T> result = new ExpressionList<T>();
bool changed = false;
using (ListEnumerator<T> enumerator = list.c())
{
while (enumerator.MoveNext())
{
T item = enumerator.Current;
if (item is Expression2)
{
Expression2 rewritten = this.RewriteExpression((Expression2)(object)item);
if ((object)rewritten != (object)item)
{
changed = true;
}
result.Add((T)(object)rewritten);
}
else if (item is OrderItem)
{
OrderItem rewrittenItem = this.RewriteOrderBy((OrderItem)(object)item);
if ((object)rewrittenItem != (object)item)
{
// A null from RewriteOrderBy drops the item from the result and still counts as a change.
if (rewrittenItem != null)
{
result.Add((T)(object)rewrittenItem);
}
changed = true;
}
else
{
result.Add(item);
}
}
else
{
result.Add(item);
}
}
}
return changed ? result : list;
}
/// <summary>
/// Rebuilds a ColumnReference from TB(), F() and TM(), and a ColumnAlias from Ld(). Any other type,
/// or any expression whose A() is false, is returned as it is.
/// </summary>
private static Expression2 StripAlias(Expression2 expression)
{
Expression2 result = expression;
if (expression.A())
{
if (expression is ColumnReference)
{
ColumnReference column = (ColumnReference)expression;
result = new ColumnReference(column.TB(), column.F(), column.TM());
}
else if (expression is ColumnAlias)
{
ColumnAlias alias = (ColumnAlias)expression;
result = new ColumnAlias((VariableExpression)alias.Ld());
}
}
return result;
}
}
}
