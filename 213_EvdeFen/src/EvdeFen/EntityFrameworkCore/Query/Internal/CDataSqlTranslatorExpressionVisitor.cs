/*
 * SQL-translating visitor that CDataExpressionVisitorFactory creates in Create; it adds no rules,
 * so translation follows RelationalSqlTranslatingExpressionVisitor and the registered translator
 * providers.
 */
using Microsoft.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query;
namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
    {
        public CDataSqlTranslatorExpressionVisitor(
            RelationalSqlTranslatingExpressionVisitorDependencies dependencies,
            QueryCompilationContext queryCompilationContext,
            QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
            : base(dependencies, queryCompilationContext, queryableMethodTranslatingExpressionVisitor)
        {
        }
    }
}
