using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
  /// <summary>
  /// Creates the parameter based SQL processors for the CData provider.
  /// </summary>
  sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory
  {
    private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

    /// <summary>
    /// The constructor for the parameter based SQL processor factory.
    /// </summary>
    public CDataParameterBasedSqlProcessorFactory(RelationalParameterBasedSqlProcessorDependencies dependencies)
    {
      _dependencies = dependencies;
    }

    /// <summary>
    /// Creates a new parameter based SQL processor.
    /// </summary>
    public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
    {
      // useRelationalNulls is passed through unchanged, so every processor follows the null
      // semantics the caller chose.
      return new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }
  }
}
