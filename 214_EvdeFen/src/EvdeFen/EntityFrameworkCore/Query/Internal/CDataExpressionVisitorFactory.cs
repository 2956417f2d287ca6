using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
  /// <summary>
  /// Creates the SQL translating expression visitors for the CData provider.
  /// </summary>
  public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory
  {
    private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

    /// <summary>
    /// The constructor for the expression visitor factory.
    /// </summary>
    public CDataExpressionVisitorFactory(RelationalSqlTranslatingExpressionVisitorDependencies dependencies)
    {
      _dependencies = dependencies;
    }

    /// <summary>
    /// Creates a new SQL translating expression visitor.
    /// </summary>
    public virtual RelationalSqlTranslatingExpressionVisitor Create(
      QueryCompilationContext model,
      QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
    {
      // A new visitor is created for each compilation context, and each one keeps its own model
      // and queryable translator.
      return new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
    }
  }

  /// <summary>
  /// Translates expressions to SQL for the CData provider.
  /// </summary>
  sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
  {
    /// <summary>
    /// The constructor for the SQL translating expression visitor.
    /// </summary>
    public CDataSqlTranslatorExpressionVisitor(
      RelationalSqlTranslatingExpressionVisitorDependencies dependencies,
      QueryCompilationContext model,
      QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
      : base(dependencies, model, queryableMethodTranslatingExpressionVisitor)
    {
    }
  }
}
