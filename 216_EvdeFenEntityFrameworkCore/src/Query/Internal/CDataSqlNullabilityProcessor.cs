/*
 * Adjusts how IN predicates are simplified during the null-semantics pass that runs after
 * parameter values are known. VisitIn first visits the item to learn whether it can be null. It
 * then reads the list values from a constant, or from the current value of a parameter, and pulls
 * NULL entries out. When no other value remains, it returns a constant comparison, a constant or
 * an IS [NOT] NULL test; otherwise it defers to the base visitor. Reading a parameter's value
 * marks the result as not cacheable, because the rewrite holds only for that value.
 */
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Collections;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    /// <summary>
    /// Rewrites IN lists that are empty once nulls are removed into constant comparisons or null
    /// checks; a NULL-only list under relational nulls and all other cases go to the base.
    /// </summary>
    sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        public CDataSqlNullabilityProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls) : base(dependencies, useRelationalNulls)
        {
            _sqlExpressionFactory = dependencies.SqlExpressionFactory;
        }

        protected override SqlExpression VisitIn(InExpression inExpression, bool allowOptimizedExpansion, out bool nullable)
        {
            // The item is visited first so that itemNullable is known for the NULL-only cases, and
            // so that the visited item is the one tested by IS NULL.
            SqlExpression item = Visit(inExpression.Item, out bool itemNullable);

            // This branch is taken for a plain value list with no subquery, or under C# null
            // semantics when Values is a constant or a parameter; every other shape goes to the
            // base.
            if (inExpression.Subquery == null
                || !UseRelationalNulls && (inExpression.Values is SqlConstantExpression
                           || inExpression.Values is SqlParameterExpression))
            {
                // extractNullValues: true strips NULL entries and reports them separately, so
                // Count covers only non-null values. For example, (NULL, NULL) gives a Count of 0
                // with hasNullValue true.
                var inValues = GetInExpressionValueList(inExpression, extractNullValues: true);
                var inValuesList = inValues.ListValues;
                var hasNullValue = inValues.HasNullValue;
                if (inValuesList.Count == 0)
                {
                    // With relational null semantics a NULL in the list keeps its SQL meaning.
                    if (hasNullValue && UseRelationalNulls)
                    {
                        return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
                    }

                    // Every rewrite below produces a boolean that cannot be null, so the result is
                    // reported as not nullable.
                    nullable = false;

                    // x IN () has no values, so it is false; it is built as Equal(false, true)
                    // from the IsNegated constants.
                    if (!hasNullValue && !inExpression.IsNegated)
                    {
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                            );
                    }
                    // x NOT IN () is always true, built as NotEqual(true, false).
                    if (!hasNullValue && inExpression.IsNegated)
                    {
                        return _sqlExpressionFactory.NotEqual(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                            );
                    }
                    // Under C# null semantics, x IN (NULL) with a non-nullable x can never match,
                    // giving Equal(false, true).
                    if (!itemNullable && hasNullValue && !inExpression.IsNegated)
                    {
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping)
                            );
                    }
                    // x NOT IN (NULL) with a non-nullable x always holds, so the constant true
                    // (the IsNegated value) is returned alone.
                    if (!itemNullable && hasNullValue && inExpression.IsNegated)
                    {
                        return _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping);
                    }
                    // For a nullable x, IN (NULL) means x IS NULL and NOT IN (NULL) means x IS NOT
                    // NULL.
                    if (itemNullable && hasNullValue )
                    {
                        return inExpression.IsNegated
                            ? _sqlExpressionFactory.IsNotNull(item)
                            : _sqlExpressionFactory.IsNull(item);
                    }
                }
            }

            // Non-empty lists, subqueries and a NULL-only list under relational nulls are handled
            // by the base, which also sets nullable.
            return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
        }

        /// <summary>
        /// Returns the non-null list values in their original order, plus whether any NULL was
        /// seen. With extractNullValues false, NULLs stay in the list and HasNullValue stays false.
        /// </summary>
        private (List<object> ListValues, bool HasNullValue) GetInExpressionValueList(
            InExpression inExpression,
            bool extractNullValues)
        {
            var listValues = new List<object>();
            IEnumerable values = null;
            switch (inExpression.Values)
            {
                case SqlConstantExpression sqlConstant:
                    // A constant list holds its items in Value, which is cast to IEnumerable; a
                    // non-enumerable value throws InvalidCastException.
                    values = (IEnumerable)sqlConstant.Value;
                    break;

                case SqlParameterExpression sqlParameter:
                    // The result now depends on this parameter's runtime value, so caching of the
                    // processed SQL is turned off before the value is read.
                    DoNotCache();
                    values = (IEnumerable)ParameterValues[sqlParameter.Name];
                    break;
            }

            var hasNullValue = false;
            foreach (var value in values)
            {
                if (value == null && extractNullValues)
                {
                    hasNullValue = true;

                    continue;
                }

                listValues.Add(value);
            }

            return (listValues, hasNullValue);
        }
    }
}
