/*
 * Registers the design-time services for SendGrid scaffolding: first the runtime provider services
 * through AddEntityFrameworkSendGrid, then the annotation generator, database model factory and
 * provider code generator, and finally the core relational design services.
 */
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.SendGrid.Design.Internal;
using EvdeFen.EntityFrameworkCore.SendGrid.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Design {
  public class SendGridDesignTimeServices : CDataDesignTimeServices {
    public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection) {
      serviceCollection.AddEntityFrameworkSendGrid();
      // TryAdd registers a service only if none is registered yet, so the provider-specific types
      // must be added before TryAddCoreServices, which fills in the remaining defaults.
      new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
        .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
        .TryAdd<IDatabaseModelFactory, SendGridDatabaseModelFactory>()
        .TryAdd<IProviderConfigurationCodeGenerator, SendGridProviderCodeGenerator>()
        .TryAddCoreServices();
    }
  }
}
