using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    /// <summary>
    ///     <para>
    ///         This API supports the Entity Framework Core infrastructure and is not intended to be used
    ///         directly from your code. This API may change or be removed in future releases.
    ///     </para>
    /// </summary>
    public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory
    {
        /// <summary>
        /// Kept for every visitor this factory creates.
        /// </summary>
        private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

        /// <summary>
        /// Query translation uses this provider's visitor instead of the default relational one.
        /// </summary>
        public CDataExpressionVisitorFactory(RelationalSqlTranslatingExpressionVisitorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="CDataSqlTranslatorExpressionVisitor" /> class.
        /// </summary>
        /// <param name="model"> The model for the query. </param>
        /// <param name="queryableMethodTranslatingExpressionVisitor"> A visitor for IQueryable method calls in the query. </param>
        /// <returns> The newly created <see cref="CDataSqlTranslatorExpressionVisitor" />. </returns>
        public virtual RelationalSqlTranslatingExpressionVisitor Create(
            QueryCompilationContext model,
            QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
            => new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
    }
}
