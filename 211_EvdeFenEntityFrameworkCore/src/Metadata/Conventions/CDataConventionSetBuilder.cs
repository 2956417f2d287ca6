/*
 * Convention set builder for the provider that forwards both dependency sets to the relational
 * builder and adds no conventions of its own. Models built with this provider therefore use the
 * relational defaults.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
    public class CDataConventionSetBuilder : RelationalConventionSetBuilder
    {
        public CDataConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, 
            RelationalConventionSetBuilderDependencies relationalDependencies) 
            : base(dependencies, relationalDependencies)
        {
        }
    }
}
