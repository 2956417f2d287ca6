/*
 * Convention set builder that passes both dependency sets to RelationalConventionSetBuilder and
 * adds no conventions of its own.
 */
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
	public class CDataConventionSetBuilder : RelationalConventionSetBuilder
	{
        public CDataConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies) : base(dependencies, relationalDependencies)
        {
        }
	}
}
