/*
 * Registers the services that scaffolding needs for Excel Services: the provider's runtime
 * services, then its own annotation generator, database model factory and UseExcelServices code
 * generator, then the relational design defaults.
 */
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.ExcelServices.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Design
{
    public class ExcelServicesDesignTimeServices : CDataDesignTimeServices
    {
        public override void ConfigureDesignTimeServices(Microsoft.Extensions.DependencyInjection.IServiceCollection serviceCollection)
        {
            serviceCollection.AddEntityFrameworkExcelServices();
            // Each TryAdd registers only when no implementation exists yet, so the
            // provider-specific entries must come before TryAddCoreServices, which fills the
            // remaining slots with defaults.
            new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
                .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
                .TryAdd<IDatabaseModelFactory, ExcelServicesDatabaseModelFactory>()
                .TryAdd<IProviderConfigurationCodeGenerator, Internal.ExcelServicesProviderCodeGenerator>()
                .TryAddCoreServices();
        }
    }
}
