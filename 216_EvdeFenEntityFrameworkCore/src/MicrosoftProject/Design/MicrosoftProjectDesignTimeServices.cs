/*
 * Registers the services the EF Core design tools need to scaffold from this provider. The runtime
 * provider services are added first. The relational design builder then fills in the annotation
 * code generator, the database model factory that reads the schema, and the code generator for the
 * UseMicrosoftProject call.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Scaffolding;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Design.Internal;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Design
{
    public class MicrosoftProjectDesignTimeServices : CDataDesignTimeServices
    {
        public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
        {
                    serviceCollection.AddEntityFrameworkMicrosoftProject();
            // TryAdd registers an implementation only when none is present yet, so registrations
            // made earlier take precedence; TryAddCoreServices then supplies the remaining
            // relational design defaults.
            new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
              .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
              .TryAdd<IDatabaseModelFactory, MicrosoftProjectDatabaseModelFactory>()
              .TryAdd<IProviderConfigurationCodeGenerator, MicrosoftProjectProviderCodeGenerator>()
              .TryAddCoreServices();

        }
    }
}
