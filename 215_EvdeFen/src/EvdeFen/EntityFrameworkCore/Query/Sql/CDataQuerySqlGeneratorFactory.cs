/*
 * Supplies EF with this provider's SQL generator. Create builds a new nested
 * CDataQuerySqlGenerator from the stored dependencies, and that generator changes three parts of
 * the SQL text. Paging is written as LIMIT and then OFFSET. A LEFT JOIN whose condition is the
 * constant true or false is written as 1 = 1 or 1 = 0. ORDER BY items are written through an
 * explicit loop with comma separators.
 */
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

		public CDataQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies)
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
			/// Each clause is written only when its value is set: Limit 10 and Offset 20 give "
			/// LIMIT 10 OFFSET 20", and an offset alone gives just " OFFSET 20".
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
            /// Writes LEFT JOIN, the table and ON, then the predicate; a boolean constant predicate
            /// is spelled as a comparison, so the ON clause holds 1 = 1 or 1 = 0 instead of a
            /// boolean literal.
            /// </summary>
            protected override Expression VisitLeftJoin(LeftJoinExpression leftJoinExpression)
            {
                Sql.Append("LEFT JOIN ");
                Visit(leftJoinExpression.Table);
                Sql.Append(" ON ");
                if (leftJoinExpression.JoinPredicate is SqlConstantExpression)
                {
                    SqlConstantExpression predicate = leftJoinExpression.JoinPredicate as SqlConstantExpression;

                    if (predicate.Value is bool && (bool)predicate.Value) //ON true
                        Sql.Append(" 1 = 1 ");
                    else if (predicate.Value is bool && !(bool)predicate.Value) //ON false
                        Sql.Append(" 1 = 0 ");
                    else
                        Visit(leftJoinExpression.JoinPredicate);
                }
                else
                {
                    Visit(leftJoinExpression.JoinPredicate);
                }

                return leftJoinExpression;
            }

            /// <summary>
            /// Writes " ORDER BY " and then each ordering in turn, separated by ", "; for example,
            /// two orderings give ORDER BY first, second. Nothing is written when there are no
            /// orderings.
            /// </summary>
            protected override void GenerateOrderings(SelectExpression selectExpression)
            {
                if (selectExpression.Orderings.Any())
                {
                    List<OrderingExpression> orderings = selectExpression.Orderings.ToList();
                    if (orderings.Count > 0)
                    {
                        Sql.Append(" ORDER BY ");

                        Action<OrderingExpression> vAction = e => Visit(e);
                        Action<IRelationalCommandBuilder> jAction = builder => builder.Append(", ");

                        for (int i = 0; i < orderings.Count; i++)
                        {
                            if (i > 0)
                            {
                                jAction(Sql);
                            }

                            vAction(orderings[i]);
                        }
                    }
                }
            }
        }
	}
}
