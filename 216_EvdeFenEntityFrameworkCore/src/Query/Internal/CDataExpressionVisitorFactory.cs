/*
 * Builds the visitor that translates LINQ expressions into SQL expressions during query
 * compilation. The factory holds the dependency set from its constructor. On each Create call it
 * pairs those dependencies with the current compilation context and the queryable method
 * translator to make a CDataSqlTranslatorExpressionVisitor, which adds no translation of its own.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory
    {
        private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

        public CDataExpressionVisitorFactory(RelationalSqlTranslatingExpressionVisitorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        /// <summary>
        /// The parameter named model is the QueryCompilationContext. Each call returns a new
        /// visitor, so none is shared between compilations.
        /// </summary>
        public virtual RelationalSqlTranslatingExpressionVisitor Create(
        QueryCompilationContext model, QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
        => new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
    }

    sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
    {
        public CDataSqlTranslatorExpressionVisitor(RelationalSqlTranslatingExpressionVisitorDependencies dependencies, QueryCompilationContext model, QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor) : base(dependencies, model, queryableMethodTranslatingExpressionVisitor)
        {
        }
    }
}
