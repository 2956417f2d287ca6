/*
 * Model validation for this provider is exactly RelationalModelValidator's, since the subclass
 * only forwards both dependency sets.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataModelValidator : RelationalModelValidator
    {
        public CDataModelValidator(
            ModelValidatorDependencies dependencies,
            RelationalModelValidatorDependencies relationalDependencies)
            : base(dependencies, relationalDependencies)
        {
        }
    }
}
