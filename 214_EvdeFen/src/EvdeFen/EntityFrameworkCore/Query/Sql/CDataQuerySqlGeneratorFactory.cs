/*
 * Produces SQL generators that change parts of EF Core's default SELECT text for this provider.
 * Paging is written as LIMIT/OFFSET, and constant left-join conditions become literal comparisons.
 * Orderings are written as a comma-separated ORDER BY list. Create returns a new generator on each
 * call, all sharing the stored dependencies.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace EvdeFen.EntityFrameworkCore.Query.Sql
{
  /// <summary>
  /// Creates the SQL generators for the CData provider.
  /// </summary>
  public class CDataQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
  {
    private QuerySqlGeneratorDependencies _dependencies;

    /// <summary>
    /// The constructor for the SQL generator factory.
    /// </summary>
    public CDataQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies)
    {
      _dependencies = dependencies;
    }

    /// <summary>
    /// Creates a new SQL generator.
    /// </summary>
    public virtual QuerySqlGenerator Create()
    {
      return new CDataQuerySqlGenerator(_dependencies);
    }

    private sealed class CDataQuerySqlGenerator : QuerySqlGenerator
    {
      public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies)
        : base(dependencies)
      {
      }

      /// <summary>
      /// Limit and offset are written independently and in that order. With constants, a limit of
      /// 10 and an offset of 20 give " LIMIT 10 OFFSET 20", while an offset alone gives only "
      /// OFFSET 20".
      /// </summary>
      protected override void GenerateLimitOffset(SelectExpression selectExpression)
      {
        if (selectExpression.Limit != null)
        {
          Sql.Append(" LIMIT ");
          Visit(selectExpression.Limit);
        }
        if (selectExpression.Offset != null)
        {
          Sql.Append(" OFFSET ");
          Visit(selectExpression.Offset);
        }
      }

      protected override Expression VisitLeftJoin(LeftJoinExpression leftJoinExpression)
      {
        Sql.Append("LEFT JOIN ");
        Visit(leftJoinExpression.Table);
        Sql.Append(" ON ");
        // A constant true or false join condition is written as 1 = 1 or 1 = 0 rather than visited
        // as a boolean constant, so the ON clause is always a comparison.
        if (leftJoinExpression.JoinPredicate is SqlConstantExpression constant && constant.Value is bool value)
        {
          Sql.Append(value ? " 1 = 1 " : " 1 = 0 ");
        }
        else
        {
          Visit(leftJoinExpression.JoinPredicate);
        }
        return leftJoinExpression;
      }

      protected override void GenerateOrderings(SelectExpression selectExpression)
      {
        IReadOnlyList<OrderingExpression> orderings = selectExpression.Orderings;
        if (orderings.Count > 0)
        {
          Sql.Append(" ORDER BY ");
          // A comma goes before every ordering after the first, and Visit renders each ordering.
          // With two orderings the result is " ORDER BY x, y".
          for (int i = 0; i < orderings.Count; i++)
          {
            if (i > 0)
              Sql.Append(", ");
            Visit(orderings[i]);
          }
        }
      }
    }
  }
}
