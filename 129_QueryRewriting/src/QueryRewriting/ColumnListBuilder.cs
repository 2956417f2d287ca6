/*
 * Joins with commas the names of an EnumerableExpression's columns that are selectable, or
 * distinct with a null Literal operand or null x(); other statements add no names.
 */
using System.Data.Common;

namespace QueryRewriting {
internal class ColumnListBuilder {
public string BuildColumnList(TableStatement statement) {
SqlBuilder builder = new SqlBuilder(200);
if (statement is EnumerableExpression) {
EnumerableExpression expression = (EnumerableExpression)statement;
foreach (ColumnReference2 column in expression.GetColumns())
{
bool include = false;
if (column.IsSelectable()) {
include = true;
}
else if (column.IsDistinct()) {
// A non-null operand that is not a Literal makes this cast throw InvalidCastException.
Literal literal = (Literal)column.GetOperand();
if (literal == null || literal.x() == null) {
include = true;
}
}

if (include) {
if (builder.k() > 0) {
builder.XX(",");
}
builder.XX(column.GetName());
}

}
}
string result = builder.ToString();
return result;
}
}
}
