/*
 * Supplies the provider's convention set builder, which forwards the provider and relational
 * dependencies to RelationalConventionSetBuilder and adds or removes no conventions itself.
 */
using EvdeFen.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
	public class CDataConventionSetBuilder : RelationalConventionSetBuilder
	{
		public CDataConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies)
			: base(dependencies, relationalDependencies)
		{
		}
	}
}
