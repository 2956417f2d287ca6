using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions
{
    /// <summary>
    ///     <para>
    ///         This API supports the Entity Framework Core infrastructure and is not intended to be used
    ///         directly from your code. This API may change or be removed in future releases.
    ///     </para>
    ///     <para>
    ///         See <see href="https://aka.ms/efcore-docs-conventions">Model building conventions</see> for more information and examples.
    ///     </para>
    /// </summary>
    public class CDataConventionSetBuilder : RelationalConventionSetBuilder
    {
        /// <summary>
        /// Adds no conventions of its own; the relational convention set is used unchanged.
        /// </summary>
        public CDataConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies) : base(dependencies, relationalDependencies)
        {
        }
    }
}
