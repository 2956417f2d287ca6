using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
  /// <summary>
  /// Processes SQL that depends on parameter values for the CData provider.
  /// </summary>
  sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
  {
    /// <summary>
    /// The constructor for the parameter based SQL processor.
    /// </summary>
    public CDataParameterBasedSqlProcessor(
      RelationalParameterBasedSqlProcessorDependencies dependencies,
      bool useRelationalNulls)
      : base(dependencies, useRelationalNulls)
    {
    }

    /// <summary>
    /// Processes the nullability of the SQL using the provider's nullability processor.
    /// </summary>
    protected override SelectExpression ProcessSqlNullability(
      SelectExpression selectExpression,
      IReadOnlyDictionary<string, object> parametersValues,
      out bool canCache)
    {
      // A new nullability processor is used for each call; canCache comes from it and tells
      // whether the processed SQL can be reused for other parameter values.
      return new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls).Process(selectExpression, parametersValues, out canCache);
    }
  }
}
