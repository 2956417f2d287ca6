/*
 * Produces the SQL text for translated queries. The factory keeps its dependencies and returns a
 * new CDataQuerySqlGenerator on each Create call. That generator changes three parts of the
 * output: paging is written as LIMIT then OFFSET, LEFT JOIN conditions that are boolean constants
 * become the literals 1 = 1 or 1 = 0, and ORDER BY lists are written without calling the base
 * method.
 */
using System;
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
            => new CDataQuerySqlGenerator(_dependencies);

        sealed class CDataQuerySqlGenerator : QuerySqlGenerator
        {
            public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : base(dependencies)
            {
            }

            /// <summary>
            /// Limit and offset are written independently of each other. Skip(10).Take(5) with
            /// constants gives " LIMIT 5 OFFSET 10", while Skip(10) alone gives only " OFFSET 10"
            /// and Take(5) alone only " LIMIT 5".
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

            /// <summary>
            /// Writes the whole join clause itself and returns the node unchanged; the joined table
            /// is visited before ON.
            /// </summary>
            protected override Expression VisitLeftJoin(LeftJoinExpression leftJoinExpression)
            {
                Sql.Append("LEFT JOIN ");
                Visit(leftJoinExpression.Table);
                Sql.Append(" ON ");
                // A constant true or false predicate is written as a comparison of literals, for
                // example ON 1 = 0 for false. Non-boolean constants and all other predicates are
                // visited normally.
                if (leftJoinExpression.JoinPredicate is SqlConstantExpression)
                {
                    SqlConstantExpression c = leftJoinExpression.JoinPredicate as SqlConstantExpression;
                    if ((c.Value is bool) && (bool)c.Value)
                    {
                        Sql.Append(" 1 = 1 ");
                    }
                    else if ((c.Value is bool) && ((bool)c.Value == false))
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
            /// Writes the orderings directly instead of calling the base. When there are none,
            /// nothing is emitted. For orderings a and b the output is " ORDER BY " followed by a,
            /// then ", ", then b, each rendered by the ordering visitor.
            /// </summary>
            protected override void GenerateOrderings(SelectExpression selectExpression)
            {
                if (selectExpression.Orderings.Any())
                {
                    var orderings = selectExpression.Orderings.ToList();
                    if (orderings.Count > 0)
                    {
                        Sql.Append(" ORDER BY ");

                        Action<OrderingExpression> ta = e => { Visit(e); };
                        Action<IRelationalCommandBuilder> ta1 = builder => { builder.Append(", "); };

                        for (var i = 0; i < orderings.Count; i++)
                        {
                            if (i > 0)
                            {
                                ta1(Sql);
                            }
                            ta(orderings[i]);
                        }
                    }
                }
            }
        }
    }
}
