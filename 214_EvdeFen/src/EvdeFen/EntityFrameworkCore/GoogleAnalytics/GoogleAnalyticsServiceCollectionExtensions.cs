using EvdeFen.EntityFrameworkCore.GoogleAnalytics;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Update.Internal;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Annotations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics
{
    /// <summary>
    /// The <see cref="IServiceCollection" /> extensions for CData Entity Framework Core Provider for GoogleAnalytics.
    /// </summary>
    public static class GoogleAnalyticsServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the given Entity Framework <see cref="DbContext" /> as a service in the <see cref="IServiceCollection" />
        /// and configures it to connect to a CData GoogleAnalytics database.
        /// </summary>
        /// <typeparam name="TContext">The type of context to be registered.</typeparam>
        /// <param name="serviceCollection">The <see cref="IServiceCollection" /> to add services to.</param>
        /// <param name="connectionString"> Connection String.</param>>
        /// <param name="GoogleAnalyticsOptionsAction">An optional action to configure the <see cref="DbContextOptions" /> for the context.</param>
        /// <param name="optionsAction"> The options builder. </param>
        /// <returns> The same service collection so that multiple calls can be chained. </returns>
        public static IServiceCollection AddGoogleAnalytics<TContext>(
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<GoogleAnalyticsDbContextOptionsBuilder> GoogleAnalyticsOptionsAction = null,
            Action<DbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            =>
                serviceCollection.AddDbContext<TContext>(
                    (serviceProvider, options) =>
                    {
                        // The caller's general options run first. UseGoogleAnalytics then runs
                        // last, so its connection string and warning setup win over anything set
                        // there.
                        optionsAction?.Invoke(options);

                        // This runs each time options are built for a scope; the connection string
                        // is captured once at registration time.
                        options.UseGoogleAnalytics(connectionString: connectionString, optionsAction: GoogleAnalyticsOptionsAction);
                    },
                    ServiceLifetime.Scoped,
                    ServiceLifetime.Scoped);

        /// <summary>
        /// Configures all services needed for Entity Framework to work with the CData GoogleAnalytics database provider.
        /// </summary>
        /// <param name="serviceCollection">The <see cref="IServiceCollection" /> to add services to.</param>
        /// <returns> The same service collection so that multiple calls can be chained. </returns>
        public static IServiceCollection AddEntityFrameworkGoogleAnalytics(this IServiceCollection serviceCollection)
        {
            // This is also reached from the options extension's ApplyServices, which checks for
            // null before calling.
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }

            // Each TryAdd registers only when nothing is registered yet, so services the
            // application adds earlier take precedence over these defaults.
            new EntityFrameworkRelationalServicesBuilder(serviceCollection)
                .TryAdd<IDatabaseProvider, DatabaseProvider<GoogleAnalyticsOptionsExtension>>()
                .TryAdd<IRelationalTypeMappingSource, CDataRelationalTypeMappingSource>()
                .TryAdd<ISqlGenerationHelper, GoogleAnalyticsSqlGeneratorHelper>()
                .TryAdd<IMemberTranslatorProvider, CDataCompositeMemberTranslator>()
                .TryAdd<IMethodCallTranslatorProvider, CDataCompositeMethodCallTranslator>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<IUpdateSqlGeneratorService>())
                .TryAdd<IModificationCommandBatchFactory, GoogleAnalyticsMidificationCommandBatchFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IGoogleAnalyticsConnection>())
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, GoogleAnalyticsCommandBuilderFactory>()
                .TryAdd<IRelationalSqlTranslatingExpressionVisitorFactory, CDataExpressionVisitorFactory>()
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<LoggingDefinitions, CDataLoggingDefinitions>()
                .TryAdd<IRelationalParameterBasedSqlProcessorFactory, CDataParameterBasedSqlProcessorFactory>()
                .TryAdd<IRelationalTransactionFactory, CDataTransactionFactory>()
                .TryAdd<IRelationalAnnotationProvider, CDataAnnotationProvider>()
                .TryAdd<IProviderConventionSetBuilder, CDataConventionSetBuilder>()
                .TryAdd<IRelationalDatabaseCreator, CDataDatabaseCreator>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISingletonOptions, IGoogleAnalyticsOptions>(p => p.GetService<IGoogleAnalyticsOptions>())
                .TryAddProviderSpecificServices(map => map
                    .TryAddSingleton<IUpdateSqlGeneratorService, CDataUpdateSqlGenerator>()
                    .TryAddSingleton<IGoogleAnalyticsOptions, GoogleAnalyticsOptions>()
                    .TryAddScoped<IGoogleAnalyticsConnection, GoogleAnalyticsRelationalConnection>())

                .TryAddCoreServices();

            return serviceCollection;
        }
    }
}
