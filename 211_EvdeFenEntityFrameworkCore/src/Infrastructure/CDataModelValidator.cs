/*
 * Model validator that applies the relational validation rules unchanged; its constructor only
 * forwards both dependency sets to the base.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataModelValidator : RelationalModelValidator
    {
        public CDataModelValidator(ModelValidatorDependencies dependencies, RelationalModelValidatorDependencies relationalDependencies)
            : base(dependencies, relationalDependencies)
        {
        }
    }
}
