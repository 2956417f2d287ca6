using System.Collections.Generic;
using System.Collections;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    /// <summary>
    /// Changes how an IN over an empty value list is translated.
    /// </summary>
    internal sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;
        public CDataSqlNullabilityProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls)
            : base(dependencies, useRelationalNulls)
        {
            _sqlExpressionFactory = dependencies.SqlExpressionFactory;
        }

        /// <summary>
        /// Handles only IN lists whose non-null values are empty; a NULL-only list under relational
        /// nulls and all other cases go to the base class.
        /// </summary>
        protected override SqlExpression VisitIn(
            InExpression inExpression,
            bool allowOptimizedExpansion,
            out bool nullable)
        {

            // The item is visited first to learn whether it can be null.
            var cleanedItem = Visit(inExpression.Item, out var itemNullable);
            // Applies to value lists, either inline or passed as one parameter, not to subqueries.
            if (inExpression.Subquery is null
                || inExpression.ValuesParameter != null)
            {
                var (inValues, hasNullValue) = GetInExpressionValueList(inExpression);

                // The list is empty once NULLs are removed. Under relational nulls a NULL-only list goes to the base;
                // otherwise the result is false, or an IS NULL test for a nullable item against an all-NULL list.
                if (inValues.Count == 0)
                {
                    // With relational null semantics a NULL in the list keeps its SQL meaning.
                    if (hasNullValue && UseRelationalNulls)
                    {
                        return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
                    }

                    nullable = false;

                    // With no values at all, the result is the constant comparison false = true.
                    if (!hasNullValue)
                    {
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(false, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(true, inExpression.TypeMapping));
                    }

                    // If the list held only nulls but the item cannot be null, the result is still
                    // false = true.
                    if (!itemNullable && hasNullValue)
                    {
                        return _sqlExpressionFactory.Equal(
                            _sqlExpressionFactory.Constant(false, inExpression.TypeMapping),
                            _sqlExpressionFactory.Constant(true, inExpression.TypeMapping));
                    }

                    // A nullable item against an all-null list becomes an IS NULL test on the
                    // item.
                    return _sqlExpressionFactory.IsNull(cleanedItem);
                }

                return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
            }

            return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
        }

        /// <summary>
        /// Splits out nulls; e.g. values (1, null, 2) give [1, 2] with HasNullValue true.
        /// </summary>
        private (List<object?> Values, bool HasNullValue) GetInExpressionValueList(
            InExpression inExpression,
            bool extractNullValues = true)
        {
            var inValues = new List<object?>();
            var hasNullValue = false;
            var valuesParameter = inExpression.ValuesParameter;
            if (valuesParameter != null)
            {
                // Assumes the parameter value is present and enumerable; a missing key throws.
                foreach (var inValue in (IEnumerable)ParameterValues[valuesParameter.Name])
                {
                    if (inValue == null
                        && extractNullValues)
                    {
                        hasNullValue = true;

                        continue;
                    }

                    inValues.Add(inValue);
                }
            }
            else
            {
                if (inExpression.Values != null)
                {
                    foreach (var value in inExpression.Values)
                    {
                        // Non-constant items are kept as expressions, so the list is not empty.
                        if (value is not SqlConstantExpression sqlConstantExpression)
                        {
                            inValues.Add(value);
                            continue;
                        }

                        var inValue = sqlConstantExpression.Value;
                        if (inValue == null
                            && extractNullValues)
                        {
                            hasNullValue = true;

                            continue;
                        }

                        inValues.Add(inValue);
                    }
                }
            }

            return (inValues, hasNullValue);
        }
    }
}
