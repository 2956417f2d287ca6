/*
 * Registers the design-time services that EF Core tooling needs to scaffold from the JSON
 * provider: first the provider's runtime services, then the annotation code generator, database
 * model factory and provider configuration code generator, then the relational core design
 * services.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.JSON.Scaffolding.Internal;
using EvdeFen.EntityFrameworkCore.JSON.Design.Internal;

namespace EvdeFen.EntityFrameworkCore.JSON.Design
{
    public class JSONDesignTimeServices : CDataDesignTimeServices
    {
        public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
        {
            // TryAdd registers a service only when none is registered yet, so registrations
            // already in serviceCollection take precedence.
            serviceCollection.AddEntityFrameworkJSON();
            ((EntityFrameworkRelationalDesignServicesBuilder)new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection).TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>().TryAdd<IDatabaseModelFactory, JSONDatabaseModelFactory>().TryAdd<IProviderConfigurationCodeGenerator, JSONProviderCodeGenerator>()).TryAddCoreServices();
        }
    }
}
