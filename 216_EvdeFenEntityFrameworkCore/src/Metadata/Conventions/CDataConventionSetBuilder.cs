/*
 * Builds model conventions with the relational builder unchanged. The provider and relational
 * dependencies go straight to the base constructor, and no convention is added, removed or
 * replaced here.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
    public class CDataConventionSetBuilder : RelationalConventionSetBuilder
    {
        public CDataConventionSetBuilder(
        ProviderConventionSetBuilderDependencies dependencies,
        RelationalConventionSetBuilderDependencies relationalDependencies)
        : base(dependencies, relationalDependencies)
        {
        }

    }
}
