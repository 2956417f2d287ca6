/*
 * Model validator that passes both dependency sets to RelationalModelValidator and overrides
 * nothing, so validation follows the relational base rules.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataModelValidator : RelationalModelValidator
    {
        public CDataModelValidator(ModelValidatorDependencies dependencies, RelationalModelValidatorDependencies relationalDependencies) : base(dependencies, relationalDependencies)
        {
            
        }
    }    
}
