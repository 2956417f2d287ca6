/*
 * Expands IS DISTINCT FROM and IS NOT DISTINCT FROM into ordinary comparisons combined with Is
 * tests. RewriteCondition finds the operators in BinaryExpression nodes and recurses through
 * LogicalCondition operands; in expressions, a ColumnDefinition becomes a CASE AliasedColumn built
 * around the expanded predicate. The two Build methods handle scalars and NULL literals and pass
 * lists and subqueries to RewriteComposite. RewriteComposite splits those element by element and
 * calls back into the builders, so nested lists expand recursively. A list compared with a
 * subquery turns into a TerminalCondition over that subquery, which is modified in place.
 */
namespace QueryRewriting
{
internal class DistinctFromRewriter : SqlTreeRewriter
{
protected override Expression2 RewriteExpression(Expression2 expression)
{
if (expression is ColumnDefinition)
{
ColumnDefinition distinct = (ColumnDefinition)expression;
Expression left = distinct.W();
Expression right = distinct.R();
PredicateNode predicate;
// A true distinct.t() selects the NOT DISTINCT form.
if (distinct.t())
{
predicate = this.BuildNotDistinctFrom(left, right);
}
else
{
predicate = this.BuildDistinctFrom(left, right);
}
// The CASE arguments are passed in this fixed order: a null entry, the predicate, GetMissing() and
// GetAnonymous().
ExpressionList<Expression> arguments = new ExpressionList<Expression>();
arguments.Add(null);
arguments.Add(predicate);
arguments.Add(VariableExpression.GetMissing());
arguments.Add(VariableExpression.GetAnonymous());
string alias = ((Expression2)distinct).t();
// The alias from t() is passed on only when distinct.A() is true.
if (distinct.A())
{
return new AliasedColumn("CASE", alias, arguments);
}
return new AliasedColumn("CASE", arguments);
}
return base.RewriteExpression(expression);
}
protected override PredicateNode RewriteCondition(PredicateNode condition)
{
if (condition is LogicalCondition)
{
LogicalCondition logical = (LogicalCondition)condition;
// Both sides go through RewriteOperand. If both come back as the same objects, the original node
// is returned. A null side drops out so the other side stands alone, and null is returned if both
// are null.
Expression left = this.RewriteOperand(logical.GetLeft());
Expression right = this.RewriteOperand(logical.GetRight());
if ((object)left == (object)logical.GetLeft() && (object)right == (object)logical.GetRight())
{
return logical;
}
if (left != null && right != null)
{
return new LogicalCondition(left, logical.GetKind(), right);
}
if (left != null)
{
return (PredicateNode)left;
}
if (right != null)
{
return (PredicateNode)right;
}
return null;
}
if (condition is BinaryExpression)
{
BinaryExpression comparison = (BinaryExpression)condition;
if (comparison.G() == ConditionOperator.IsDistinctFrom)
{
// The expanded predicate is itself run through RewriteCondition so its operands are rewritten as
// well.
return this.RewriteCondition(this.ReplaceDistinctFrom(comparison));
}
if (comparison.G() == ConditionOperator.IsNotDistinctFrom)
{
return this.RewriteCondition(this.ReplaceNotDistinctFrom(comparison));
}
Expression left = this.RewriteOperand(comparison.U());
Expression right = this.RewriteOperand(comparison.N());
if ((object)left == (object)comparison.U() && (object)right == (object)comparison.N())
{
return comparison;
}
if (left != null && right != null)
{
return new BinaryExpression(left, comparison.G(), right);
}
// Unlike the logical case, a null operand here removes the whole comparison.
return null;
}
return base.RewriteCondition(condition);
}
private PredicateNode ReplaceDistinctFrom(BinaryExpression comparison)
{
// Only a comparison that already uses the matching operator is accepted; anything else throws.
if (comparison.G() != ConditionOperator.IsDistinctFrom)
{
ExceptionConverter.ThrowError("Incorrect criteria supplied to function 'replaceDistinctFrom'.");
}
Expression left = comparison.U();
Expression right = comparison.N();
return this.BuildDistinctFrom(left, right);
}
private PredicateNode BuildDistinctFrom(Expression left, Expression right)
{
PredicateNode composite = this.RewriteComposite(left, right, false);
if (composite != null)
{
return composite;
}
// When one side is a NULL literal, the result reduces to a single IS NOT test of the other side
// against VariableExpression.GetEmpty().
if (IsNullLiteral(right))
{
return new BinaryExpression(left, ConditionOperator.IsNot, (Expression)VariableExpression.GetEmpty());
}
if (IsNullLiteral(left))
{
return new BinaryExpression(right, ConditionOperator.IsNot, (Expression)VariableExpression.GetEmpty());
}
// General form: (left <> right OR leftIsNull OR rightIsNull) AND WrapperNode(leftIsNull AND
// rightIsNull). The Is tests use left.TT() and right.TT(), and the same leftIsNull and rightIsNull
// nodes appear twice in the tree.
BinaryExpression leftIsNull = new BinaryExpression((Expression)left.TT(), ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
BinaryExpression rightIsNull = new BinaryExpression((Expression)right.TT(), ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
BinaryExpression notEqual = new BinaryExpression(left, ConditionOperator.NotEqual, right);
LogicalCondition eitherNull = new LogicalCondition(leftIsNull, LogicalOperator.Or, rightIsNull);
LogicalCondition differs = new LogicalCondition(notEqual, LogicalOperator.Or, eitherNull);
LogicalCondition bothNull = new LogicalCondition(leftIsNull, LogicalOperator.And, rightIsNull);
WrapperNode notBothNull = new WrapperNode(bothNull);
LogicalCondition result = new LogicalCondition(differs, LogicalOperator.And, notBothNull);
return result;
}
private PredicateNode ReplaceNotDistinctFrom(BinaryExpression comparison)
{
if (comparison.G() != ConditionOperator.IsNotDistinctFrom)
{
ExceptionConverter.ThrowError("Incorrect criteria supplied to function 'replaceNotDistinctFrom'.");
}
Expression left = comparison.U();
Expression right = comparison.N();
return this.BuildNotDistinctFrom(left, right);
}
private PredicateNode BuildNotDistinctFrom(Expression left, Expression right)
{
PredicateNode composite = this.RewriteComposite(left, right, true);
if (composite != null)
{
return composite;
}
// When one side is a NULL literal, the result is a single Is test of the other side.
if (IsNullLiteral(right))
{
return new BinaryExpression(left, ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
}
if (IsNullLiteral(left))
{
return new BinaryExpression(right, ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
}
// General form: WrapperNode(left <> right OR leftIsNull OR rightIsNull) OR (leftIsNull AND
// rightIsNull), built from the same parts as the DISTINCT case.
BinaryExpression leftIsNull = new BinaryExpression((Expression)left.TT(), ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
BinaryExpression rightIsNull = new BinaryExpression((Expression)right.TT(), ConditionOperator.Is, (Expression)VariableExpression.GetEmpty());
BinaryExpression notEqual = new BinaryExpression(left, ConditionOperator.NotEqual, right);
LogicalCondition eitherNull = new LogicalCondition(leftIsNull, LogicalOperator.Or, rightIsNull);
LogicalCondition bothNull = new LogicalCondition(leftIsNull, LogicalOperator.And, rightIsNull);
LogicalCondition differs = new LogicalCondition(notEqual, LogicalOperator.Or, eitherNull);
WrapperNode equal = new WrapperNode(differs);
LogicalCondition result = new LogicalCondition(equal, LogicalOperator.Or, bothNull);
return result;
}
private PredicateNode BuildComparison(Expression left, Expression right, bool notDistinct)
{
PredicateNode result = notDistinct ? this.BuildNotDistinctFrom(left, right) : this.BuildDistinctFrom(left, right);
return result;
}
/// <summary>
/// The checks run in order: list with list, list with subquery on either side, subquery with
/// subquery, scalar with list, then scalar left with subquery right. A subquery on the left with a
/// scalar on the right matches none of them. Two scalars also give null, so the caller falls back
/// to the plain comparison.
/// </summary>
private PredicateNode RewriteComposite(Expression left, Expression right, bool notDistinct)
{
if (left is ArgumentHolder && right is ArgumentHolder)
{
return this.RewriteListToList((ArgumentHolder)left, (ArgumentHolder)right, notDistinct);
}
if ((left is ArgumentHolder || right is ArgumentHolder) && (left is ProcedureCall || right is ProcedureCall))
{
return this.RewriteListToSubquery(left, right, notDistinct);
}
if (left is ProcedureCall && right is ProcedureCall)
{
return this.RewriteSubqueryToSubquery((ProcedureCall)left, (ProcedureCall)right, notDistinct);
}
if (left is ArgumentHolder || right is ArgumentHolder)
{
return this.RewriteScalarToList(left, right, notDistinct);
}
if (!(left is ProcedureCall) && !(left is ArgumentHolder) && right is ProcedureCall)
{
return this.RewriteScalarToSubquery(left, right, notDistinct);
}
return null;
}
private PredicateNode RewriteScalarToSubquery(Expression left, Expression right, bool notDistinct)
{
// The scalar is wrapped as a one-element list so the list-to-subquery path can handle it.
Expression[] values = new Expression[1];
values[0] = left;
ArgumentHolder holder = new ArgumentHolder(values);
return this.RewriteListToSubquery(holder, right, notDistinct);
}
private PredicateNode RewriteListToList(ArgumentHolder left, ArgumentHolder right, bool notDistinct)
{
// Lists of different lengths throw with both lengths in the message.
if (left.X().Length != right.X().Length)
{
string format = "Number of elements in DISTINCT FROM lists must be equal. Left length = {0}, Right length = {1}.";
string[] lengths = new string[2];
lengths[0] = left.X().Length.ToString();
lengths[1] = right.X().Length.ToString();
ExceptionConverter.ThrowError(StringUtil2.gB(format, lengths));
}
// Only the first element of each list decides whether that list is treated as nested.
bool leftNested = left.X()[0] is ArgumentHolder;
bool rightNested = right.X()[0] is ArgumentHolder;
PredicateNode result = null;
// Flat or equally nested lists are compared pair by pair. DISTINCT joins the pairs with Or and NOT
// DISTINCT with And. For example, (a,b) IS DISTINCT FROM (c,d) becomes D(a,c) OR D(b,d).
if (!leftNested && !rightNested)
{
result = this.BuildComparison(left.X()[0], right.X()[0], notDistinct);
for (int index = 1; index < left.X().Length; index++)
{
result = new LogicalCondition(result, notDistinct ? LogicalOperator.And : LogicalOperator.Or, this.BuildComparison(left.X()[index], right.X()[index], notDistinct));
}
}
else if (leftNested && rightNested)
{
result = this.BuildComparison(left.X()[0], right.X()[0], notDistinct);
for (int index = 1; index < left.X().Length; index++)
{
result = new LogicalCondition(result, notDistinct ? LogicalOperator.And : LogicalOperator.Or, this.BuildComparison(left.X()[index], right.X()[index], notDistinct));
}
}
else
{
// Mixed nesting compares each inner list with the whole other list, joining with Or for NOT
// DISTINCT and And for DISTINCT. For example, ((1,2),(3,4)) IS NOT DISTINCT FROM (x,y) becomes
// ND((1,2),(x,y)) OR ND((3,4),(x,y)), and each part then expands as list with list.
ArgumentHolder nested = leftNested ? left : right;
ArgumentHolder single = leftNested ? right : left;
for (int index = 0; index < nested.X().Length; index++)
{
if (index == 0)
{
result = this.BuildComparison(nested.X()[index], single, notDistinct);
}
else
{
result = new LogicalCondition(result, notDistinct ? LogicalOperator.Or : LogicalOperator.And, this.BuildComparison(nested.X()[index], single, notDistinct));
}
}
}
return result;
}
private PredicateNode RewriteSubqueryToSubquery(ProcedureCall left, ProcedureCall right, bool notDistinct)
{
ExceptionConverter.ThrowError("Subquery to subquery comparisons are not supported for the " + (notDistinct ? "NOT " : "") + "DISTINCT FROM operator.");
return null;
}
private PredicateNode RewriteScalarToList(Expression left, Expression right, bool notDistinct)
{
ArgumentHolder list = left is ArgumentHolder ? (ArgumentHolder)left : (ArgumentHolder)right;
Expression value = left is ArgumentHolder ? right : left;
// The scalar is compared with each element, joined with Or for NOT DISTINCT and And for DISTINCT.
// For example, x IS NOT DISTINCT FROM (1,2) becomes ND(x,1) OR ND(x,2).
PredicateNode result = this.BuildComparison(value, list.X()[0], notDistinct);
for (int index = 1; index < list.X().Length; index++)
{
result = new LogicalCondition(result, notDistinct ? LogicalOperator.Or : LogicalOperator.And, this.BuildComparison(value, list.X()[index], notDistinct));
}
return result;
}
private PredicateNode RewriteListToSubquery(Expression left, Expression right, bool notDistinct)
{
ArgumentHolder values = (ArgumentHolder)(left is ArgumentHolder ? left : right);
ProcedureCall subquery = (ProcedureCall)(left is ProcedureCall ? left : right);
// The number of values must equal the number of columns the subquery selects, as counted by l().
if (values.X().Length != subquery.N().Th().l())
{
ExceptionConverter.ThrowError("Cannot normalize NOT DISTINCT FROM. The number of values on either side of the expression do not match.");
}
// Turns the subquery into an existence test. The inner query is wrapped as a derived table, its
// columns get unique aliases (name + suffix + index, e.g. QTY__EVDEFEN_0), and the outer query
// selects those aliases and filters on the null-aware match.
ProcedureCall outer = subquery;
ProcedureCall inner = (ProcedureCall)subquery.TT();
string suffix = "__EVDEFEN";
ExpressionList<Expression2> columns = outer.N().Th();
ExpressionList<Expression2> innerColumns = new ExpressionList<Expression2>();
ExpressionList<Expression2> outerColumns = new ExpressionList<Expression2>();
SelectQuery.QueryBuilder builder = new SelectQuery.QueryBuilder("NESTED_QRY__EVDEFEN_1");
builder.WithAlias("NESTED_QRY__EVDEFEN_1");
builder.WithNestedSource(inner.N());
SelectQuery nestedQuery = builder.Build();
// Adding the index to the alias keeps aliases unique even when two columns share a name.
for (int index = 0; index < columns.l(); index++)
{
Expression2 column = columns.t(index);
Expression2 renamed = null;
string alias = column.F() + suffix + index;
ColumnReference reference = new ColumnReference(alias);
if (column is ColumnAlias)
{
renamed = new ColumnAlias(alias, (VariableExpression)((ColumnAlias)column).Ld(), true);
}
else if (column is AggregateWithContext)
{
renamed = new AggregateWithContext(column.F(), alias, ((AggregateWithContext)column).U(), true, ((AliasedColumn)column).F(), ((AggregateWithContext)column).A());
}
else if (column is AliasedColumn)
{
renamed = new AliasedColumn(column.F(), alias, ((AliasedColumn)column).U(), true, ((AliasedColumn)column).F());
}
else if (column is WildcardExpression)
{
// A wildcard, or any column type not listed here, throws.
ExceptionConverter.ThrowError("Cannot normalize NOT DISTINCT FROM. A wildcard cannot be used in a subquery with DISTINCT FROM.");
}
else if (column is ColumnReference)
{
renamed = new ColumnReference(column.TB(), column.F(), alias, column.TM(), true, ((ColumnReference)column).c());
}
else if (column is ColumnAliasNode)
{
renamed = new ColumnAliasNode(alias, (BinaryOperator)((ColumnAliasNode)column).Ld(), true);
}
else if (column is ProcedureCallNode)
{
renamed = new ProcedureCallNode(alias, true, (ProcedureCall)((ProcedureCallNode)column).Ld());
}
else
{
ExceptionConverter.ThrowError("Cannot normalize NOT DISTINCT FROM. Unknown SqlColumn type. Please add handling for this new type here.");
}
innerColumns.Add(renamed);
outerColumns.Add(reference);
}
// These calls change the subquery objects themselves, so the caller's tree sees the renamed inner
// columns, the new outer select list and the nested source.
inner.N().ix(innerColumns);
outer.N().ix(outerColumns);
outer.N().iM(nestedQuery);
PredicateNode combined = null;
LogicalOperator joinOperator = LogicalOperator.And;
// Value i is paired with outer reference i, and the comparisons are joined with And, with each new
// one placed on the left. For three values this gives c2 AND (c1 AND c0).
for (int index = 0; index < innerColumns.l(); index++)
{
PredicateNode comparison;
if (notDistinct)
{
comparison = this.ReplaceNotDistinctFrom(new BinaryExpression(values.X()[index], ConditionOperator.IsNotDistinctFrom, (Expression)outerColumns.t(index)));
}
else
{
comparison = this.ReplaceNotDistinctFrom(new BinaryExpression(values.X()[index], ConditionOperator.IsNotDistinctFrom, (Expression)outerColumns.t(index)));
}
if (combined == null)
{
combined = comparison;
}
else
{
combined = new LogicalCondition(comparison, joinOperator, combined);
}
}
outer.N().iw(combined);
// NOT DISTINCT returns the TerminalCondition as it is, while DISTINCT wraps it in a WrapperNode.
if (notDistinct)
{
return new TerminalCondition(outer.N());
}
return new WrapperNode(new TerminalCondition(outer.N()));
}
/// <summary>
/// Only a VariableExpression whose Ta().c() is ValueKind.Null counts as a NULL literal; every other
/// expression returns false.
/// </summary>
private static bool IsNullLiteral(Expression expression)
{
if (expression is VariableExpression)
{
return expression.Ta().c() == ValueKind.Null;
}
return false;
}
}
}
