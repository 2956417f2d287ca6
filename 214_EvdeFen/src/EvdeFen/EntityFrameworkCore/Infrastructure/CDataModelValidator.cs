using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
  /// <summary>
  /// The model validator for the CData provider.
  /// </summary>.
  public class CDataModelValidator: RelationalModelValidator
  {
    /// <summary>
    /// The constructor for the model validator.
    /// </summary>
    public CDataModelValidator(
      ModelValidatorDependencies dependencies, 
      RelationalModelValidatorDependencies relationalDependencies) 
      : base(dependencies, relationalDependencies)
    {
    }
  }
}
