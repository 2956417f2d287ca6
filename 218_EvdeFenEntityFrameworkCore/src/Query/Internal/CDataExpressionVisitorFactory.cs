/*
 * Creates the SQL-translating expression visitor used during query compilation. The factory keeps
 * the dependencies injected at construction and, on each Create call, combines them with the
 * per-query compilation context and the queryable-method visitor to build a new
 * CDataSqlTranslatorExpressionVisitor. That visitor forwards everything to
 * RelationalSqlTranslatingExpressionVisitor and overrides nothing.
 */
using EvdeFen.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Query.Internal {
  public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory {
    private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

    public CDataExpressionVisitorFactory(RelationalSqlTranslatingExpressionVisitorDependencies dependencies) {
      _dependencies = dependencies;
    }

    /// <summary>
    /// The parameter named model is the query compilation context, not an IModel, and it reaches
    /// the visitor's base in that role; a new visitor is made per call.
    /// </summary>
    public virtual RelationalSqlTranslatingExpressionVisitor Create(QueryCompilationContext model, QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor) {
      return new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
    }
  }

  internal sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor {
    public CDataSqlTranslatorExpressionVisitor(
      RelationalSqlTranslatingExpressionVisitorDependencies dependencies,
      QueryCompilationContext model,
      QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
      : base(dependencies, model, queryableMethodTranslatingExpressionVisitor) {}
  }
}
