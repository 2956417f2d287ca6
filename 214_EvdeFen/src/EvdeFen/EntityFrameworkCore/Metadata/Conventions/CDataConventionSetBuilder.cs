using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
  /// <summary>
  /// Builds the set of conventions used by the CData provider.
  /// </summary>
  public class CDataConventionSetBuilder : RelationalConventionSetBuilder
  {
    /// <summary>
    /// The constructor for the convention set builder.
    /// </summary>
    public CDataConventionSetBuilder(
      ProviderConventionSetBuilderDependencies dependencies,
      RelationalConventionSetBuilderDependencies relationalDependencies)
      : base(dependencies, relationalDependencies)
    {
    }
  }
}
