/*
 * Model validator for the provider. It forwards both dependency sets to the relational validator
 * and overrides none of its checks, so validation runs as the base defines it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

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
