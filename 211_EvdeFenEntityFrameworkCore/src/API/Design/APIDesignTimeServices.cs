/*
 * Registers the design-time services that EF Core tooling uses when scaffolding from this
 * provider. The provider's runtime services are added first, then the annotation generator,
 * database model factory and provider code generator. TryAdd registers a service only when none is
 * already present, so earlier registrations win, and TryAddCoreServices fills in the remaining
 * relational design defaults.
 */
using EvdeFen.EntityFrameworkCore.API.Design.Internal;
using EvdeFen.EntityFrameworkCore.API.Scaffolding.Internal;
using EvdeFen.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.API.Design
{
    public class APIDesignTimeServices : CDataDesignTimeServices
    {
        public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
        {
            serviceCollection.AddEntityFrameworkAPI();
            new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
                .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
                .TryAdd<IDatabaseModelFactory, APIDatabaseModelFactory>()
                .TryAdd<IProviderConfigurationCodeGenerator, APIProviderCodeGenerator>()
                .TryAddCoreServices();
        }
    }
}
