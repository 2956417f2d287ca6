/*
 * Produces the SQL generator for queries. Create returns a new CDataQuerySqlGenerator built on the
 * dependencies kept from construction, and that generator changes three parts of the emitted SQL:
 * paging is written as LIMIT then OFFSET, a LEFT JOIN whose condition is a boolean constant gets
 * the literal 1 = 1 or 1 = 0, and ORDER BY is written as a comma-separated list of visited
 * orderings.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;
using System.Diagnostics.CodeAnalysis;

namespace EvdeFen.EntityFrameworkCore.Query.Sql {
  public class CDataQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory {
    private QuerySqlGeneratorDependencies _dependencies;

    public CDataQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies) {
      _dependencies = dependencies;
    }

    /// <summary>
    /// A new generator is returned per call, since each one accumulates SQL text in its own
    /// builder.
    /// </summary>
    public virtual QuerySqlGenerator Create() {
      return new CDataQuerySqlGenerator(_dependencies);
    }

    sealed class CDataQuerySqlGenerator : QuerySqlGenerator {
      public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies)
       : base(dependencies) {}

      /// <summary>
      /// Limit and offset are written independently, so either can appear alone; Skip(5).Take(10)
      /// with constants gives Offset 5 and Limit 10, written as " LIMIT 10 OFFSET 5".
      /// </summary>
      protected override void GenerateLimitOffset(SelectExpression selectExpression) {
        if (selectExpression.Limit != null) {
          Sql.Append(" LIMIT " );
          Visit(selectExpression.Limit);
        }
        if (selectExpression.Offset != null) {
          Sql.Append(" OFFSET ");
          Visit(selectExpression.Offset);
        }
      }

      protected override Expression VisitLeftJoin(LeftJoinExpression leftJoinExpression) {
        Sql.Append("LEFT JOIN ");

        Visit(leftJoinExpression.Table);

        Sql.Append(" ON ");

        // A boolean constant predicate is written as the literal comparison 1 = 1 or 1 = 0 instead
        // of being visited; a non-boolean constant and every non-constant predicate are visited
        // normally.
        if (leftJoinExpression.JoinPredicate is SqlConstantExpression) { 
          var sce = leftJoinExpression.JoinPredicate as SqlConstantExpression;
          if (sce.Value is Boolean && (bool)sce.Value) { 
            Sql.Append(" 1 = 1 ");
          } else if (sce.Value is Boolean && !(bool)sce.Value) { 
            Sql.Append(" 1 = 0 ");
          } else {
            Visit(leftJoinExpression.JoinPredicate);
          }
        } else
            Visit(leftJoinExpression.JoinPredicate);
        // Returns the input unchanged; the only effect is the text appended to Sql.
        return leftJoinExpression;
      }

      protected override void GenerateOrderings(SelectExpression selectExpression) {
        // With no orderings, nothing is written, not even ORDER BY.
        if (selectExpression.Orderings.Any()) {
          var orderings = selectExpression.Orderings.ToList();
          if (orderings.Count > 0) {
            Sql.Append(" ORDER BY ");

            // Visiting an OrderingExpression writes its expression followed by the direction.
            void GenerateOrdering(OrderingExpression e) {
                Visit(e);
            }

            // Iterates the captured orderings list and writes the separator before every entry
            // after the first, so orderings a, b, c come out as "a, b, c".
            void GenerateList(IEnumerable<OrderingExpression> items, System.Action<IRelationalCommandBuilder> generationAction) {
              for (var i = 0; i < orderings.Count; i++) {
                if (i > 0) {
                  generationAction(Sql);
                }

                GenerateOrdering(orderings[i]);
              }
            }

            GenerateList(orderings, builder => builder.Append(", "));
          }
        }
      }
    }
  }
}
