/*
 * Registers what EF Core design-time tooling needs to scaffold from Google Analytics. The
 * provider's runtime services go in first. Then come the annotation code generator, the database
 * model factory and the generator that emits a UseGoogleAnalytics call. Default relational design
 * services fill in the rest.
 */
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Design.Internal;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Design
{
  /// <summary>
  /// Sets up the design-time services needed for Entity Framework Core.
  /// </summary>.
  public class GoogleAnalyticsDesignTimeServices: CDataDesignTimeServices
  {
    /// <summary>
    /// Configure design-time services.
    /// </summary>.
    public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
    {
      serviceCollection.AddEntityFrameworkGoogleAnalytics();
      // Each TryAdd registers a service only if none of that type exists yet, so
      // TryAddCoreServices fills only the gaps left by the three explicit choices.
      new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
        .TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
        .TryAdd<IDatabaseModelFactory, GoogleAnalyticsDatabaseModelFactory>()
        .TryAdd<IProviderConfigurationCodeGenerator, GoogleAnalyticsProviderCodeGenerator>()
        .TryAddCoreServices();
    }
  }
}
