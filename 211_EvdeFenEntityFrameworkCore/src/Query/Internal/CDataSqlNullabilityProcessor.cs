/*
 * Specialises EF Core's null-semantics pass for IN expressions. VisitIn reads the list through
 * GetInExpressionValueList, and when no non-null values remain it replaces the IN with a constant
 * comparison or a null test. All other cases go to the base processor. Reading a parameter's list
 * marks the query as not cacheable, because the SQL chosen depends on that parameter's current
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    /// <summary>
    /// Rewrites IN over a constant or parameter list whose values, once nulls are removed, are
    /// empty (a NULL-only list under relational nulls goes to the base), so the SQL never contains an empty IN list.
    /// </summary>
    sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        public CDataSqlNullabilityProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls)
            : base(dependencies, useRelationalNulls)
        {
            _sqlExpressionFactory = dependencies.SqlExpressionFactory;
        }

        protected override SqlExpression VisitIn(InExpression inExpression, bool allowOptimizedExpansion, out bool nullable)
        {
            // The item is visited first to learn whether it can be null, which decides the
            // NULL-only cases below.
            var item = Visit(inExpression.Item, out var itemNullable);
            // Subquery forms are left to the base processor, and so, below, is a list holding NULL
            // when relational null semantics are on.
            if (inExpression.Subquery != null
                        && (UseRelationalNulls
                            || (!(inExpression.Values is SqlConstantExpression)
                                && !(inExpression.Values is SqlParameterExpression))))
            {
                return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
            }

            // Nulls are split from real values: (1, NULL) gives one value with hasNullValue true
            // and is left to the base, while (NULL) gives no values and is rewritten here.
            var (inValues, hasNullValue) = GetInExpressionValueList(inExpression);
            if (inValues.Count == 0)
            {
                // With relational null semantics a NULL in the list keeps its SQL meaning.
                if (hasNullValue && UseRelationalNulls)
                {
                    return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
                }

                // a IN () -> false
                // non_nullable_a IN (NULL) -> false
                // non_nullable_a NOT IN () -> true
                // non_nullable_a NOT IN (NULL) -> true
                nullable = false;
                // Empty list, not negated: the constants false and true are compared for equality,
                // which is always false.
                if (!hasNullValue
                    && !inExpression.IsNegated)
                {
                    return _sqlExpressionFactory.Equal(
                        _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                        _sqlExpressionFactory.Constant(
                            !inExpression.IsNegated,
                            inExpression.TypeMapping));
                }

                // Negated empty list: the constants true and false are compared for inequality,
                // which is always true.
                if (!hasNullValue
                    && inExpression.IsNegated)
                {
                    return _sqlExpressionFactory.NotEqual(
                        _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                        _sqlExpressionFactory.Constant(
                            !inExpression.IsNegated,
                            inExpression.TypeMapping));
                }

                // The list held only NULLs and the item cannot be null, so the item never matches
                // and the same always-false comparison is used.
                if (!itemNullable & hasNullValue && !inExpression.IsNegated)
                {
                    return _sqlExpressionFactory.Equal(
                        _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                        _sqlExpressionFactory.Constant(
                            !inExpression.IsNegated,
                            inExpression.TypeMapping));
                }

                // Negated form of the same case yields the constant true directly.
                if (!itemNullable & hasNullValue && inExpression.IsNegated)
                {
                    return _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping);
                }

                // The item can be null and the list holds only NULLs, so IN becomes item IS NULL
                // and NOT IN becomes item IS NOT NULL.
                if (itemNullable & hasNullValue && !inExpression.IsNegated)
                {
                    return _sqlExpressionFactory.IsNull(item!);
                }

                return _sqlExpressionFactory.IsNotNull(item!);
            }

            return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
        }

        /// <summary>
        /// Returns the non-null values of a constant or parameter list together with whether any
        /// null was seen. With extractNullValues false, nulls stay in the list and the flag stays
        /// false. A parameter's list is read by name from the current ParameterValues, after the
        /// query has been marked not cacheable.
        /// </summary>
        private (List<object>, bool hasNullValue) GetInExpressionValueList(InExpression inExpression, bool extractNullValues = true)
        {
            var inValues = new List<object>();
            IEnumerable values = null;
            var hasNullValue = false;
            switch (inExpression.Values)
            {
                case SqlConstantExpression sqlConstantExpression:
                    values = (IEnumerable)sqlConstantExpression.Value;
                    break;

                case SqlParameterExpression sqlParameterExpression:
                    DoNotCache();
                    values = (IEnumerable)ParameterValues[sqlParameterExpression.Name];
                    break;
            }

            foreach (var value in values)
            {
                if (value == null && extractNullValues)
                {
                    hasNullValue = true;
                }
                else
                {
                    inValues.Add(value);
                }
            }

            return (inValues, hasNullValue);
        }
    }
}
