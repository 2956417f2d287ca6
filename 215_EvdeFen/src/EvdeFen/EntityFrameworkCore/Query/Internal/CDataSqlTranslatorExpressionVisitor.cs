/*
 * SQL-translating expression visitor that forwards its dependencies, compilation context and
 * queryable method visitor to RelationalSqlTranslatingExpressionVisitor and overrides nothing.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
    {
        public CDataSqlTranslatorExpressionVisitor(RelationalSqlTranslatingExpressionVisitorDependencies dependencies, QueryCompilationContext model, QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor) : base(dependencies, model, queryableMethodTranslatingExpressionVisitor)
        {
        }
    }
}
