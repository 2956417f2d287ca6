/*
 * Sets up design-time services for scaffolding. It first registers the provider's runtime
 * services, then adds an annotation code generator, the PostgreSQL database model factory and the
 * provider configuration code generator, and finally the relational design-time core services.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Design.Internal;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Scaffolding.Internal;
using System.Diagnostics.CodeAnalysis;

namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Design
{
    public class PostgreSQLDesignTimeServices : CDataDesignTimeServices
    {
        public override void ConfigureDesignTimeServices([NotNull] IServiceCollection serviceCollection)
        {
            serviceCollection.AddEntityFrameworkPostgreSQL();
            // TryAdd only registers a service type that is not already present, so the provider
            // types here must be added before TryAddCoreServices fills in the remaining defaults.
            new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
                .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
                .TryAdd<IDatabaseModelFactory, PostgreSQLDatabaseModelFactory>()
                .TryAdd<IProviderConfigurationCodeGenerator, PostgreSQLProviderCodeGenerator>()
                .TryAddCoreServices();
        }
    }
}
