/*
 * Plugs a custom nullability pass into parameter-based SQL processing. The factory creates a
 * CDataParameterBasedSqlProcessor for the requested null semantics, and that processor overrides
 * only ProcessSqlNullability, handing each SELECT and the current parameter values to a new
 * CDataSqlNullabilityProcessor. That processor takes IN expressions whose value list is a constant
 * or parameter, pulls nulls out of the list and replaces lists that end up empty with constant
 * predicates or IS NULL / IS NOT NULL tests. Every other IN shape goes to the base
 * SqlNullabilityProcessor. Reading a parameter's values marks the result as not cacheable.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace EvdeFen.EntityFrameworkCore.Query.Internal {
  internal sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor {
    public CDataParameterBasedSqlProcessor(
      RelationalParameterBasedSqlProcessorDependencies dependencies,
      bool useRelationalNulls)
      : base(dependencies, useRelationalNulls) {}

    protected override SelectExpression ProcessSqlNullability(
      SelectExpression selectExpression,
      IReadOnlyDictionary<string, object> parametersValues,
      out bool canCache) {
      // A new nullability processor per call keeps the parameter values and cache flag of one run
      // apart from the next; canCache comes back false once GetInExpressionValueList has read a
      // parameter.
      return new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls)
        .Process(selectExpression, parametersValues, out canCache);
    }
  }

  internal sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory {
    private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

    public CDataParameterBasedSqlProcessorFactory(
      RelationalParameterBasedSqlProcessorDependencies dependencies) {
      _dependencies = dependencies;
    }

    /// <summary>
    /// Each processor gets the same dependencies object; only useRelationalNulls differs between
    /// the processors this factory creates.
    /// </summary>
    public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls) {
      return new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }
  }

  /// <summary>
  /// Rewrites IN lists that become empty after nulls are removed, which cannot be sent as an empty
  /// IN (); under relational nulls a NULL-only list goes to the base.
  /// </summary>
  internal sealed class CDataSqlNullabilityProcessor : SqlNullabilityProcessor {
    private readonly ISqlExpressionFactory _sqlExpressionFactory;

    public CDataSqlNullabilityProcessor(
      RelationalParameterBasedSqlProcessorDependencies dependencies,
      bool useRelationalNulls)
      : base(dependencies, useRelationalNulls) {
      _sqlExpressionFactory = dependencies.SqlExpressionFactory;
    }

    /// <summary>
    /// Handles only the case where the list is empty once nulls are removed; nullable reports
    /// whether the returned predicate can be NULL, and every other case is left to base.VisitIn.
    /// </summary>
    protected override SqlExpression VisitIn(InExpression inExpression, bool allowOptimizedExpansion, out bool nullable) {
      // Visited first to learn whether the item can be null; the visited item is reused in the IS
      // NULL and IS NOT NULL results, while base.VisitIn receives the original inExpression.
      SqlExpression item = Visit(inExpression.Item, out bool itemNullable);

      // && binds tighter than ||, so this branch is taken whenever there is no subquery, whatever
      // the null semantics; the list is then expected to be a constant or a parameter.
      if (inExpression.Subquery == null
        || !UseRelationalNulls && (inExpression.Values is SqlConstantExpression || inExpression.Values is SqlParameterExpression)) {
        // Nulls are removed and reported only through hasNullValue: a list {1, null, 2} yields
        // values [1, 2] and hasNullValue true, while {null} yields an empty list and hasNullValue
        // true.
        var (values, hasNullValue) = GetInExpressionValueList(inExpression, extractNullValues: true);

        // Examples: x IN () becomes FALSE as 0 = 1; x NOT IN () becomes TRUE; without relational nulls,
        // x IN (NULL) with x nullable becomes x IS NULL.
        if (values.Count == 0) {
          // With relational null semantics a NULL in the list keeps its SQL meaning.
          if (hasNullValue && UseRelationalNulls) {
            return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
          }
          // Each rewrite below is a constant, a comparison of two constants, or an IS NULL / IS
          // NOT NULL test, none of which can be NULL.
          nullable = false;
          bool negated = inExpression.IsNegated;
          // Two opposite boolean constants that share the IN's type mapping; comparing them gives
          // a predicate of fixed truth value.
          var negatedConstant = _sqlExpressionFactory.Constant(negated, inExpression.TypeMapping);
          var notNegatedConstant = _sqlExpressionFactory.Constant(!negated, inExpression.TypeMapping);

          // With negated false, Equal(FALSE, TRUE) is a predicate that is always false.
          if (!hasNullValue && !negated) {
            return _sqlExpressionFactory.Equal(negatedConstant, notNegatedConstant);
          }
          // With negated true, NotEqual(TRUE, FALSE) is a predicate that is always true.
          if (!hasNullValue && negated) {
            return _sqlExpressionFactory.NotEqual(negatedConstant, notNegatedConstant);
          }
          // A non-nullable item can never match NULL, so x IN (NULL) is always false and is built
          // the same way as the empty case.
          if (!itemNullable && hasNullValue && !negated) {
            return _sqlExpressionFactory.Equal(negatedConstant, notNegatedConstant);
          }
          // negatedConstant is TRUE here because negated is true, so x NOT IN (NULL) on a
          // non-nullable item becomes the constant TRUE.
          if (!itemNullable && hasNullValue && negated) {
            return negatedConstant;
          }
          // A nullable item matches a NULL-only list exactly when it is NULL.
          if (itemNullable && hasNullValue && !negated) {
            return _sqlExpressionFactory.IsNull(item);
          }
          // Remaining case: nullable item, NULL in the list, negated, giving x IS NOT NULL.
          return _sqlExpressionFactory.IsNotNull(item);
        }

        // A list that is still non-empty goes to the base unchanged, so any NULL it held is
        // handled there.
        return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
      }

      // Reached when a subquery is present and the branch above does not apply.
      return base.VisitIn(inExpression, allowOptimizedExpansion, out nullable);
    }

    /// <summary>
    /// Reads the IN list from a constant, whose Value is enumerated directly, or from a parameter,
    /// whose current value is looked up by name in ParameterValues; with extractNullValues false,
    /// nulls stay in the list and hasNullValue stays false.
    /// </summary>
    private (List<object> values, bool hasNullValue) GetInExpressionValueList(InExpression inExpression, bool extractNullValues) {
      var values = new List<object>();
      IEnumerable inValues = null;
      bool hasNullValue = false;

      if (inExpression.Values is SqlConstantExpression sqlConstant) {
        inValues = (IEnumerable)sqlConstant.Value;
      } else if (inExpression.Values is SqlParameterExpression sqlParameter) {
        // The list depends on the parameter's value for this run, so SQL built from it must not be
        // reused; DoNotCache makes the canCache result false.
        DoNotCache();
        inValues = (IEnumerable)ParameterValues[sqlParameter.Name];
      }

      // Items keep their given order and duplicates; only nulls are diverted.
      foreach (var value in inValues) {
        if (value == null && extractNullValues) {
          hasNullValue = true;
        } else {
          values.Add(value);
        }
      }

      return (values, hasNullValue);
    }
  }
}
