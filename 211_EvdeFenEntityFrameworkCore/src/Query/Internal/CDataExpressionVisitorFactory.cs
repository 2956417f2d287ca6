/*
 * Creates the visitor that translates LINQ expressions into SQL expressions for each query
 * compilation. The factory stores its dependencies once and, on every Create call, pairs them with
 * that query's compilation context and queryable-method visitor. The visitor subclass adds no
 * behaviour to the relational one.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory
    {
        private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

        public CDataExpressionVisitorFactory(
            RelationalSqlTranslatingExpressionVisitorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        public virtual RelationalSqlTranslatingExpressionVisitor Create(
            QueryCompilationContext model, QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
            => new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
    }

    sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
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
