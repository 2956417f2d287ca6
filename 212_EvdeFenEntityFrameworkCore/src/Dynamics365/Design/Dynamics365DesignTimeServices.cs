/*
 * Registers the services EF Core's design-time tooling needs to scaffold from a Dynamics365
 * source. ConfigureDesignTimeServices first adds the provider's runtime services. It then
 * registers the annotation code generator, the database model factory that reads the schema, and
 * the provider code generator, and finally fills in the remaining core design services.
 */
using System.Diagnostics.CodeAnalysis;
using EvdeFen.EntityFrameworkCore.Design.Internal;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.Dynamics365.Design.Internal;
using EvdeFen.EntityFrameworkCore.Dynamics365.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Design
{
    /// <summary>
    /// Defines services required for interacting with CData Dynamics365 provider for EF Core at design time.
    /// </summary>
    /// <remarks>
    /// DO NOT USE.
    /// </remarks>
    public class Dynamics365DesignTimeServices : CDataDesignTimeServices
    {
        /// <inheritdoc />
        [RequiresUnreferencedCode("EF Core design-time services are not used by applications at runtime, so won't be trimmed.")]
        public Dynamics365DesignTimeServices()
        {
        }

        /// <inheritdoc />
        public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
        {
            serviceCollection.AddEntityFrameworkDynamics365();

            // Each TryAdd registers a service only if its contract has no registration yet, so
            // anything registered earlier keeps precedence, including what the call above added.
            new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
                .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
                .TryAdd<IDatabaseModelFactory, Dynamics365DatabaseModelFactory>()
                .TryAdd<IProviderConfigurationCodeGenerator, Dynamics365ProviderCodeGenerator>()
                .TryAddCoreServices();
        }
    }
}
