/*
 * Produces the SQL text for queries, using this provider's own syntax for paging, left joins and
 * orderings. The factory builds a new generator from its stored dependencies on each Create call.
 * The generator overrides only these three spots and leaves all other SQL to EF Core's
 * QuerySqlGenerator.
 */
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Query.Sql
{
    public class CDataQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
    {
        private QuerySqlGeneratorDependencies _dependencies;

        public CDataQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies)
        {
            _dependencies = dependencies;
        }


        public virtual QuerySqlGenerator Create()
        {
            return new CDataQuerySqlGenerator(_dependencies);
        }

        sealed class CDataQuerySqlGenerator : QuerySqlGenerator
        {
            public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : base(dependencies)
            {
            }

            /// <summary>
            /// Paging is written as a trailing LIMIT and then OFFSET, each only when present. With
            /// constants, Skip(20).Take(10) gives " LIMIT 10 OFFSET 20", and Skip(20) alone gives "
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

                // A constant boolean join condition is written as a comparison, 1 = 1 for true and
                // 1 = 0 for false, rather than as a boolean literal. Any other predicate,
                // including a non-boolean constant, is visited normally.
                if (leftJoinExpression.JoinPredicate is SqlConstantExpression)
                {
                    var constExpr = leftJoinExpression.JoinPredicate as SqlConstantExpression;
                    if (constExpr.Value is bool && (bool)constExpr.Value)
                    {
                        Sql.Append(" 1 = 1 ");
                    }
                    else if (constExpr.Value is bool && !(bool)constExpr.Value)
                    {
                        Sql.Append(" 1 = 0 ");
                    }
                    else
                    {
                        Visit(leftJoinExpression.JoinPredicate);
                    }
                }
                else
                {
                    Visit(leftJoinExpression.JoinPredicate);
                }

                return leftJoinExpression;
            }

            /// <summary>
            /// Writes " ORDER BY " and then each ordering, separated by ", ", with the base visitor
            /// rendering each expression and its direction. Two orderings give " ORDER BY a, b
            /// DESC"-style output, and nothing is written when there are none.
            /// </summary>
            protected override void GenerateOrderings(SelectExpression selectExpression)
            {
                if (selectExpression.Orderings.Any())
                {
                    var orderings = selectExpression.Orderings.ToList();
                    if (orderings.Count > 0)
                    {
                        Sql.Append(" ORDER BY ");
                        var generateOrdering = (OrderingExpression e) =>
                        {
                            Visit(e);
                        };
                        var generateDelimiter = (IRelationalCommandBuilder builder) =>
                        {
                            builder.Append(", ");
                        };
                        var count = orderings.Count;
                        for (var i = 0; i < count; i++)
                        {
                            if (i > 0)
                            {
                                generateDelimiter(Sql);
                            }

                            generateOrdering(orderings[i]);
                        }
                    }
                }
            }
        }
    }
}
