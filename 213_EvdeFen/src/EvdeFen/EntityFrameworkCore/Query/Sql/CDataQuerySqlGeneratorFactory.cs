/*
 * Gives EF Core a SQL generator that changes three parts of SELECT output: paging as LIMIT then
 * OFFSET, a constant true or false LEFT JOIN condition as 1 = 1 or 1 = 0, and comma-joined ORDER
 * BY items. The factory returns a new generator per Create call, so no generator state crosses
 * queries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Query.Sql
{
    public class CDataQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
    {
        /// <summary>
        /// Captured once and shared by every generator this factory creates.
        /// </summary>
        private QuerySqlGeneratorDependencies _dependencies;

        public CDataQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        public virtual QuerySqlGenerator Create()
        {
            return new CDataQuerySqlGenerator(_dependencies);
        }

        private sealed class CDataQuerySqlGenerator : QuerySqlGenerator
        {
            public CDataQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : base(dependencies)
            {

            }
            protected override void GenerateLimitOffset(SelectExpression selectExpression)
            {
                // Limit and Offset are written independently: a Limit of 5 with an Offset of 10
                // yields " LIMIT 5 OFFSET 10", and an Offset alone yields only the OFFSET clause.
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
                // A bool constant predicate becomes a comparison, 1 = 1 for true and 1 = 0 for
                // false, instead of a bare literal; any other predicate, including non-bool
                // constants, is visited normally.
                if (leftJoinExpression.JoinPredicate is SqlConstantExpression)
                {
                    SqlConstantExpression constant = leftJoinExpression.JoinPredicate as SqlConstantExpression;
                    if ((constant.Value is bool) && ((bool)constant.Value) == true)
                    {
                        Sql.Append(" 1 = 1 ");
                    }
                    else if ((constant.Value is bool) && ((bool)constant.Value) == false)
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
                // The expression is returned unchanged; only SQL text was appended.
                return leftJoinExpression;
            }

            protected override void GenerateOrderings(SelectExpression selectExpression)
            {
                // With no orderings nothing is written, not even the ORDER BY keyword.
                if (selectExpression.Orderings.Any())
                {
                    List<OrderingExpression> orderings = selectExpression.Orderings.ToList();
                    if (orderings.Count > 0)
                    {
                        Sql.Append(" ORDER BY ");
                        void AppendOrdering(OrderingExpression e)
                        {
                            Visit(e);
                        }

                        void AppendComma(IRelationalCommandBuilder builder)
                        {
                            builder.Append(", ");
                        }

                        // A comma precedes every ordering after the first, so two orderings give "
                        // ORDER BY " then the first, ", " and the second.
                        for (var i = 0; i < orderings.Count; i++)
                        {
                            if (i > 0)
                            {
                                AppendComma(Sql);
                            }
                            AppendOrdering(orderings[i]);
                        }
                    }
                }
            }
        }
    }
}
