/*
 * Abstract contract that yields an IColumnInfo for an expression evaluated against a table.
 */
namespace QueryEngine
{
    abstract class ExpressionEvaluatorBase
    {
       public abstract IColumnInfo Evaluate(TableInfo table, Expression expression);
    }
}
