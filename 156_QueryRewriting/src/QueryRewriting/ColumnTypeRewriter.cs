/*
 * Adjusts comparisons between a table column and a literal when the column's ColumnInfo2.m() is 5.
 * For x > v or x <= v, the literal's date value is taken, p(1) is called on it, and the result is
 * rebuilt from its t(), U() and p() parts into nextDay. Then x <= v becomes x < nextDay and x > v
 * becomes x >= nextDay. Column metadata is loaded on first need and cached, and subqueries inside
 * ProcedureCallNode expressions are visited too.
 */
using System;
namespace QueryRewriting
{
internal sealed class ColumnTypeRewriter : SqlTreeRewriter
{
private ConnectionBase connection;
/// <summary>
/// Filled lazily from connection.so(parentNode) on the first column-to-literal comparison and never
/// reloaded. Lookups use the lower-cased table name.
/// </summary>
private PropertyDictionary<string, ColumnList2> tableColumns;
public ColumnTypeRewriter(ConnectionBase connection)
{
this.connection = connection;
this.tableColumns = null;
}
protected override Expression2 RewriteExpression(Expression2 expression)
{
if (expression is ProcedureCallNode)
{
ColumnSetNode source = ((ProcedureCall)expression.Ld()).N();
// The call is rebuilt around the same source only when VisitNode returns true; otherwise the
// original expression is kept.
if (this.VisitNode((QueryNode)source))
{
return new ProcedureCallNode(expression.t(), expression.A(), new ProcedureCall(source));
}
return expression;
}
return base.RewriteExpression(expression);
}
protected override PredicateNode RewriteCondition(PredicateNode condition)
{
if (condition is BinaryExpression)
{
BinaryExpression comparison = (BinaryExpression)condition;
Expression left = comparison.U();
Expression right = comparison.N();
if (left is ColumnReference && right is VariableExpression)
{
Expression2 column = (Expression2)left;
if (this.tableColumns == null)
{
this.tableColumns = this.connection.so(this.parentNode);
}
// The table is located by the column's qualifier alias, or by a null alias when TB() is null.
SelectQuery table = this.parentNode.iB(column.TB() == null ? null : column.TB().GetAlias());
ColumnList2 columns = this.tableColumns.Y(table.GetName().ToLower());
// If the table has no cached entry or the column is not found, the condition passes on unchanged.
if (columns != null && columns.FindColumnIndex(column.F(), column.t()) != -1)
{
ColumnInfo2 info = columns.ColumnByName(column.F());
if (info.m() == 5)
{
VariableExpression literal = (VariableExpression)right;
ConditionOperator op = comparison.G();
if (op == ConditionOperator.GreaterThan || op == ConditionOperator.LessThanOrEqual)
{
VariableExpression nextDay = null;
int valueType = literal.GetScopeId();
// String literals with scope id 16 are parsed through DateValue.D, and ids 5 and 6 hold a
// DateValue directly. Any other id leaves nextDay null, so the condition is not changed.
if (valueType == 16)
{
string text = literal.GetScopeName();
DateValue date = DateValue.D(text, false);
date.p(1);
DateValue dayOnly = new DateValue(date.t(), date.U(), date.p());
nextDay = new VariableExpression(ValueKind.String, dayOnly.ToString());
}
else if (valueType == 5 || valueType == 6)
{
DateValue date = (DateValue)literal.GetValue();
date.p(1);
DateValue dayOnly = new DateValue(date.t(), date.U(), date.p());
nextDay = new VariableExpression(literal.GetName(), new SqlValue(literal.GetScopeId(), (object)dayOnly, SqlValue.cgx));
}
if (nextDay != null)
{
if (op == ConditionOperator.LessThanOrEqual)
{
condition = new BinaryExpression(left, ConditionOperator.LessThan, (Expression)nextDay);
}
else if (op == ConditionOperator.GreaterThan)
{
condition = new BinaryExpression(left, ConditionOperator.GreaterThanOrEqual, (Expression)nextDay);
}
}
}
}
}
}
}
// Both rewritten and untouched conditions still go through the base rewrite.
return base.RewriteCondition(condition);
}
}
}
