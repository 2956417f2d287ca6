using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System;
using EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.API;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.Diagnostics;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.API.Storage;
using EvdeFen.EntityFrameworkCore.API.Update.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.API
{
    /// <summary>
    /// Methods that register a context, or the provider's internal services, with dependency
    /// injection.
    /// </summary>
    public static class APIServiceCollectionExtensions
    {
        /// <summary>
        ///     Registers the given Entity Framework <see cref="DbContext" /> type, "CData API" databases 
        ///     and other related services using <see cref="IServiceCollection" />.
        /// </summary>
        /// <typeparam name="TContext"> The type of context to be registered.</typeparam>
        /// <param name="serviceCollection"> The <see cref="IServiceCollection" /> to add services to.</param>
        /// <param name="connectionString">The connection string of the database to connect to.</param>
        /// <param name="APIOptionsAction">An optional action to configure the <see cref="APIDbContextOptionsBuilder" /> for the context.</param>
        /// <param name="optionsAction">An optional action to configure the <see cref="DbContextOptions" /> for the context.</param>
        /// <returns>
        ///     The same service collection so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddAPI<TContext>(
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<APIDbContextOptionsBuilder> APIOptionsAction = null,
            Action<DbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => serviceCollection.AddDbContext<TContext>(
                (serviceProvider, options) =>
                {
                    // The caller's options run first, so the later UseAPI call sets the connection
                    // string and provider options last, overriding any provider settings made
                    // there.
                    optionsAction?.Invoke(options);

                    // Both the context and its options are scoped, so each scope builds its
                    // options again.
                    options.UseAPI(connectionString, APIOptionsAction);
                    
                }, contextLifetime: ServiceLifetime.Scoped, optionsLifetime: ServiceLifetime.Scoped);

        /// <summary>
        ///     Adds the services required by the "CData API" database provider for Entity Framework
        ///     to the <see cref="IServiceCollection" />.
        /// </summary>
        /// <param name="serviceCollection">The <see cref="IServiceCollection" /> to add services to.</param>
        /// <returns>
        ///     The same service collection so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddEntityFrameworkAPI(this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }

            // Every registration is TryAdd, so services already registered by the application keep
            // priority over these defaults.
            var builder = new EntityFrameworkRelationalServicesBuilder(serviceCollection)
                .TryAdd<IRelationalDatabaseCreator, CDataDatabaseCreator>()
                .TryAdd<LoggingDefinitions, CDataLoggingDefinitions>()
                .TryAdd<IProviderConventionSetBuilder, CDataConventionSetBuilder>()
                .TryAdd<IMemberTranslatorProvider, CDataCompositeMemberTranslator>()
                .TryAdd<IMethodCallTranslatorProvider, CDataCompositeMethodCallTranslator>()
                .TryAdd<IRelationalTypeMappingSource, CDataRelationalTypeMappingSource>()
                .TryAdd<IRelationalSqlTranslatingExpressionVisitorFactory, CDataExpressionVisitorFactory>()
                .TryAdd<IRelationalTransactionFactory, CDataTransactionFactory>()
                .TryAdd<IRelationalAnnotationProvider, CDataAnnotationProvider>()
                .TryAdd<IRelationalParameterBasedSqlProcessorFactory, CDataParameterBasedSqlProcessorFactory>()
                .TryAdd<IDatabaseProvider, DatabaseProvider<APIOptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, APISqlGeneratorHelper>()
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<IApiUpdateSqlGenerator>())
                .TryAdd<IModificationCommandBatchFactory, APIMidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, APICommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IAPIConnection>())
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<ISingletonOptions, IAPIOptions>(p => p.GetService<IAPIOptions>())
                .TryAddProviderSpecificServices(b => b
                .TryAddSingleton<IApiUpdateSqlGenerator, CDataUpdateSqlGenerator>()
                .TryAddSingleton<IAPIOptions, APIOptions>()
                .TryAddScoped<IAPIConnection, APIRelationalConnection>());
            // Core services are added after the provider ones so that TryAdd leaves the provider
            // versions in place.
            builder.TryAddCoreServices();

            return serviceCollection;
        }
    }
}
