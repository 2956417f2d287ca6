/*
 * Adjusts the null handling of IN expressions during parameter-based SQL processing. VisitIn
 * collects the list values, either from a constant or from the current parameter values, through
 * GetInExpressionValueList. When the list holds no non-null value, it replaces the IN with a
 * constant comparison, a constant or a NULL test on the item. In every other case it hands the
 * work to SqlNullabilityProcessor.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;
        public CDataSqlNullabilityProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls) : base(dependencies, useRelationalNulls)
        {
            _sqlExpressionFactory = dependencies.SqlExpressionFactory;
        }

        /// <summary>
        /// Rewrites an IN whose list has no non-null values into a constant comparison or a NULL test,
        /// except a NULL-only list under relational nulls; every other IN is left to the base class.
        /// </summary>
        protected override SqlExpression VisitIn(InExpression inExpression, bool allowOptimizedExpansion, out bool nullable)
        {
            bool itemNullable;
            // The item is visited first so that its nullability can choose among the NULL-only
            // cases below.
            var item = Visit(inExpression.Item, out itemNullable);

            // A subquery is handled by the base class; so, below, is a list holding NULL under
            // relational nulls.
            if (inExpression.Subquery != null && (UseRelationalNulls //NULL != NULL
                                                    || !(inExpression.Values is SqlConstantExpression)
                                                    && !(inExpression.Values is SqlParameterExpression)))
                return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);

            (List<object> inValues, bool hasNullValue) = GetInExpressionValueList(inExpression);

            //Cannot optimize the query here, so passing through as is
            if (inValues.Count != 0)
                return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);

            // With relational null semantics a NULL in the list keeps its SQL meaning.
            if (hasNullValue && UseRelationalNulls)
                return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);

            // From here the list held no non-null values, so the result is a constant comparison,
            // a constant or a NULL test, none of which can be NULL.
            nullable = false;

            if (!hasNullValue && !inExpression.IsNegated)
            {
                // Empty list, not negated: compares IsNegated with its negation, here false =
                // true, which never matches.
                return _sqlExpressionFactory.Equal( _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping), _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping));
            }

            if (!hasNullValue && inExpression.IsNegated)
            {
                // Empty list, negated: gives true <> false, which always matches.
                return _sqlExpressionFactory.NotEqual( _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping), _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping));
            }

            if (!itemNullable && (hasNullValue && !inExpression.IsNegated))
            {
                // NULL-only list with a non-nullable item: the item can never equal NULL, so the
                // same false = true is produced.
                return _sqlExpressionFactory.Equal( _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping), _sqlExpressionFactory.Constant(!inExpression.IsNegated, inExpression.TypeMapping));
            }

            if (!itemNullable && (hasNullValue && inExpression.IsNegated))
            {
                // NULL-only list, negated, non-nullable item: the result is the constant
                // IsNegated, which is true here.
                return _sqlExpressionFactory.Constant(inExpression.IsNegated, inExpression.TypeMapping);
            }

            if (itemNullable && (hasNullValue && !inExpression.IsNegated))
            {
                // NULL-only list with a nullable item: under C# null semantics the IN matches
                // exactly when the item is null.
                return _sqlExpressionFactory.IsNull(item);
            }

            // Remaining case, a negated NULL-only list with a nullable item, which matches when
            // the item is not null.
            return _sqlExpressionFactory.IsNotNull(item);
        }

        /// <summary>
        /// Splits the IN list into its non-null values and a flag for any null; for values {1,
        /// null, 3} it returns ([1, 3], true). With extractNullValues false, nulls stay in inValues
        /// and the flag stays false.
        /// </summary>
        private (List<object> inValues, bool hasNullValue) GetInExpressionValueList(InExpression inExpression, bool extractNullValues = true)
        {
            List<object> inValues = new List<object>();
            IEnumerable inValuesList = null;
            bool hasNullValue = false;

            switch (inExpression.Values)
            {
                case SqlConstantExpression sqlConstantExpression:
                    inValuesList = (IEnumerable)sqlConstantExpression.Value;
                    break;

                case SqlParameterExpression sqlParameterExpression:
                    // The result depends on a parameter's value, so the processed SQL must not be
                    // cached for reuse with other values.
                    DoNotCache();
                    // Reads the list from the parameter values of the current execution, looked up
                    // by parameter name.
                    inValuesList = (IEnumerable)ParameterValues[sqlParameterExpression.Name];
                    break;
            }

            foreach (object inValue in inValuesList)
            {
                if (inValue == null && extractNullValues)
                {
                    hasNullValue = true;
                    continue;
                }
                inValues.Add(inValue);
            }

            return (inValues, hasNullValue);
        }
    }
}
