/*
 * Removes ColumnAlias entries from the top-level select list unless keepColumnAliases or
 * keepAllColumns is set, and keeps the list from ending up empty. If nothing is removed from a
 * non-empty list, the same list object is returned. If nothing is left, a replacement column is
 * chosen from the command's table or a literal.
 */
namespace QueryRewriting
{
internal sealed class EmptyResultRewriter : SqlTreeRewriter
{
private IConnectionHost host;
private bool keepColumnAliases;
private ICommandText command;
private bool keepAllColumns;
protected override ExpressionList<T> RewriteList<T>(ExpressionList<T> list)
{
if (clauseKind != ResolveMode.Select)
{
return list;
}
if (!(contextStack.U() || contextStack.A().u == ResolveMode.Root))
{
return list;
}
ExpressionList<T> kept = new ExpressionList<T>();
bool removed = false;
using (ListEnumerator<T> enumerator = list.c())
{
while (enumerator.MoveNext())
{
T item = enumerator.Current;
if (item is ColumnAlias && !keepColumnAliases && !keepAllColumns)
{
removed = true;
}
else
{
kept.Add(item);
}
}
}
if (!removed && list.l() != 0)
{
return list;
}
if (kept.l() > 0)
{
return kept;
}
SelectQuery table = command.c().Tv();
// Without a host, the fallback is the literal 1 under the alias COLUMN0.
if (host == null)
{
kept.Add((T)(object)new ColumnAlias("COLUMN0", new VariableExpression(ValueKind.Number, "1")));
return kept;
}
if (null == table)
{
return kept;
}
// The first column whose SS() is true is used, otherwise the first column. If the table has no
// columns, the COLUMN0 literal is used.
if (table.IsEmpty())
{
ColumnInfo2[] columns = host.nn(table.GetCatalog(), table.GetSchema(), table.GetName());
Expression2 column = null;
foreach (ColumnInfo2 info in columns)
{
if (info.SS())
{
column = new ColumnReference(table, info.J(), info.J());
break;
}
}
if (column == null)
{
if (columns.Length > 0)
{
column = new ColumnReference(table, columns[0].J(), columns[0].J());
}
else
{
column = new ColumnAlias("COLUMN0", new VariableExpression(ValueKind.Number, "1"));
}
}
kept.Add((T)(object)column);
}
else
{
// Otherwise the first column of the nested source is referenced by its t(). If that source has no
// columns, an empty list is returned.
ColumnSetNode nested = table.GetNestedSource();
ExpressionList<Expression2> nestedColumns = nested.Th();
if (nestedColumns != null && nestedColumns.l() > 0)
{
Expression2 first = nestedColumns.t(0);
ColumnReference reference = new ColumnReference(table, first.t());
kept.Add((T)(object)reference);
}
}
return kept;
}
}
}
