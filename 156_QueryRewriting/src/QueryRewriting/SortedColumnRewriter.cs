/*
 * Rebuilds the select list from its Expression2 entries after passing them to DebugSettings.X, and
 * drops any entry that is not an Expression2. Other clauses go to the base rewrite.
 */
namespace QueryRewriting
{
internal class SortedColumnRewriter : SqlTreeRewriter
{
protected override ExpressionList<T> RewriteList<T>(ExpressionList<T> list)
{
if (clauseKind != ResolveMode.Select)
{
return base.RewriteList<T>(list);
}
ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
using (ListEnumerator<T> enumerator = list.c())
{
while (enumerator.MoveNext())
{
T item = enumerator.Current;
if (item is Expression2)
{
columns.Add((Expression2)(object)item);
}
}
}
DebugSettings.X(columns);
ExpressionList<T> sorted = new ExpressionList<T>();
using (ListEnumerator<Expression2> enumerator = columns.c())
{
while (enumerator.MoveNext())
{
Expression2 column = enumerator.Current;
sorted.Add((T)(object)column);
}
}
// A new list is returned every time, even when the order is the same.
return sorted;
}
}
}
