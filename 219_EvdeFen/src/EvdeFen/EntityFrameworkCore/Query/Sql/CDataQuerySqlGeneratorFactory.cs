/*
 * Produces the SQL text generator used for the provider's queries. The factory creates a new
 * generator on each Create call, using the stored dependencies. The generator overrides how row
 * limits, left joins and ORDER BY clauses are written and otherwise keeps QuerySqlGenerator's
 * output.
 */
using EvdeFen.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EvdeFen.EntityFrameworkCore.Query.Sql
{
    public class CDataQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
    {
        private QuerySqlGeneratorDependencies _dependencies;

        public CDataQuerySqlGeneratorFactory(
            QuerySqlGeneratorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        public virtual QuerySqlGenerator Create()
            => new CDataQuerySqlGenerator(_dependencies);

        private sealed class CDataQuerySqlGenerator : QuerySqlGenerator
        {
            public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies)
                : base(dependencies)
            {
            }

            /// <summary>
            /// LIMIT is written before OFFSET, and each appears only when present. For example,
            /// Skip(10).Take(5) becomes LIMIT 5 OFFSET 10, and Skip(10) alone becomes OFFSET 10
            /// with no LIMIT.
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
            /// Writes LEFT JOIN, then the table, then ON and the predicate, spelling a constant
            /// boolean predicate as a numeric comparison.
            /// </summary>
            protected override Expression VisitLeftJoin(LeftJoinExpression leftJoinExpression)
            {
                Sql.Append("LEFT JOIN ");

                Visit(leftJoinExpression.Table);

                Sql.Append(" ON ");

                if (leftJoinExpression.JoinPredicate is SqlConstantExpression)
                {
                    SqlConstantExpression temp = leftJoinExpression.JoinPredicate as SqlConstantExpression;
                    // Constant true becomes 1 = 1 and constant false becomes 1 = 0 rather than a
                    // bare boolean literal; constants of other types are visited as usual.
                    if (temp.Value is bool && (bool)temp.Value)
                    {
                        Sql.Append(" 1 = 1 ");
                    }
                    else if (temp.Value is bool && (bool)temp.Value == false)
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

                // The expression is returned unchanged; the method only appends SQL text.
                return leftJoinExpression;
            }

            /// <summary>
            /// Writes ORDER BY followed by the orderings, each rendered by visiting its
            /// OrderingExpression; with no orderings nothing is written.
            /// </summary>
            protected override void GenerateOrderings(SelectExpression selectExpression)
            {
                if (selectExpression.Orderings.Any())
                {
                    List<OrderingExpression> orderings = selectExpression.Orderings.ToList();
                    if (orderings.Count > 0)
                    {
                        Sql.Append(" ORDER BY ");

                        Action<OrderingExpression> listAction = el =>
                        {
                            this.Visit(el);
                            return;
                        };

                        Action<IRelationalCommandBuilder> separatorAction = builder =>
                        {
                            builder.Append(", ");
                            return;
                        };

                        // The separator goes before every ordering except the first, so orderings
                        // a and b give ORDER BY a, b.
                        for (var i = 0; i < orderings.Count; i++)
                        {
                            if (i > 0)
                            {
                                separatorAction(Sql);
                            }

                            listAction(orderings[i]);
                        }
                    }
                }
            }
        }
    }
}
