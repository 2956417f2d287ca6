/*
 * Runs during EF Core's nullability pass over SQL IN predicates. VisitIn decides whether the value
 * list can be read directly and reads it through GetInExpressionValueList. That method takes the
 * values from a constant, or from the current parameter values for a parameter, in which case it
 * marks the result as not cacheable. VisitIn then rewrites the empty cases, and all other forms
 * fall through to SqlNullabilityProcessor.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    /// <summary>
    /// Replaces IN lists that are empty once nulls are removed with a constant predicate or a null test, except a
    /// NULL-only list under relational nulls, which goes to the base.
    /// </summary>
    internal sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        public CDataSqlNullabilityProcessor(
            RelationalParameterBasedSqlProcessorDependencies dependencies,
            bool useRelationalNulls)
            : base(dependencies, useRelationalNulls)
        {
            _sqlExpressionFactory = dependencies.SqlExpressionFactory;
        }

        protected override SqlExpression VisitIn(
            InExpression inExpression,
            bool allowOptimizedExpansion,
            out bool nullable)
        {
            // The item is visited first so that its nullability is known; itemNullable chooses
            // between a constant and a null test below.
            var item = Visit(inExpression.Item, out var itemNullable);
            // The list path runs when there is no subquery, or when nulls are not relational and
            // the values are a constant or a parameter.
            if (inExpression.Subquery == null
                || (!UseRelationalNulls
                    && (inExpression.Values is SqlConstantExpression
                        || inExpression.Values is SqlParameterExpression)))
            {
                // Example: a constant list of 1, NULL, 2 gives the values 1 and 2 with
                // hasNullValue true, so the count is 2 and the base handles it.
                var (inValues, hasNullValue) = GetInExpressionValueList(inExpression);
                // After nulls are removed: x IN () is false, x NOT IN () is true; without relational nulls
                // x IN (NULL) is x IS NULL and x NOT IN (NULL) is x IS NOT NULL, or true when x cannot be null.
                if (inValues.Count == 0)
                {
                    // With relational null semantics a NULL in the list keeps its SQL meaning.
                    if (hasNullValue && UseRelationalNulls)
                    {
                        return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
                    }
                    nullable = false;
                    if (hasNullValue == false && inExpression.IsNegated == false)
                    {
                        // With IsNegated false this builds false = true, typed with the IN
                        // expression's mapping.
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                        );
                    }
                    else if (hasNullValue == false && inExpression.IsNegated == true)
                    {
                        // With IsNegated true the same two operands give true <> false.
                        return _sqlExpressionFactory.NotEqual(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                        );
                    }
                    else if (itemNullable == false && hasNullValue == true && inExpression.IsNegated == false)
                    {
                        // A non-nullable item can never equal NULL, so the false = true comparison
                        // from above is reused.
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                        );
                    }
                    else if (itemNullable == false && hasNullValue == true && inExpression.IsNegated == true)
                    {
                        return _sqlExpressionFactory.Constant(true, inExpression.TypeMapping);
                    }
                    else if (itemNullable == true && hasNullValue == true && inExpression.IsNegated == false)
                    {
                        // Example: a nullable item, a list holding only NULL and no negation gives
                        // item IS NULL.
                        return _sqlExpressionFactory.IsNull(item);
                    }

                    // Only one case reaches here: a nullable item, a list containing NULL, and a
                    // negated IN.
                    return _sqlExpressionFactory.IsNotNull(item);
                }
                else
                {
                    return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
                }
            }
            // Reached only when a subquery is present and either relational nulls are on or the
            // values are neither a constant nor a parameter.
            return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
        }

        /// <summary>
        /// Splits the IN values into the non-null entries and a flag that records whether any NULL
        /// was seen.
        /// </summary>
        private (List<object?> Values, bool HasNullValue) GetInExpressionValueList(
            InExpression inExpression,
            bool extractNullValues = true)
        {
            var inValues = new List<object?>();
            IEnumerable? enumerable = null;
            bool hasNullValue = false;
            var values = inExpression.Values;
            if (values is SqlConstantExpression sqlConstantExpression)
            {
                enumerable = (IEnumerable)sqlConstantExpression.Value!;
            }
            else if (values is SqlParameterExpression sqlParameterExpression)
            {
                // The outcome now depends on this run's parameter values, so the generated SQL
                // must not be cached.
                DoNotCache();
                enumerable = (IEnumerable)ParameterValues[sqlParameterExpression.Name];
            }

            foreach (var value in enumerable)
            {
                if (value is null && extractNullValues)
                {
                    hasNullValue = true;

                    continue;
                }

                inValues.Add(value);
 
            }

            return (inValues, hasNullValue);
        }
    }
}
