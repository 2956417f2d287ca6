using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Storage;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Update.Internal;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using System;
namespace EvdeFen.EntityFrameworkCore.PostgreSQL
{
    /// <summary>
    ///     <para>
    ///         PostgreSQL specific extension methods for <see cref="IServiceCollection" />.
    ///     </para>
    /// </summary>
    public static class PostgreSQLServiceCollectionExtensions
    {
        /// <summary>
        ///     <para>
        ///         Registers the application service provider (<see cref="DbContext" /> and related services) and
        ///         PostgreSQL database provider in <see cref="IServiceCollection" />. This method
        ///         helps simplify registering services in <see cref="IServiceCollection" /> and should be called
        ///         prior to resolving any services from <see cref="IServiceCollection" />.
        ///     </para>
        ///     <para>
        ///         Use this method when using dependency injection in your application, such as with ASP.NET Core.
        ///         For applications that don't use dependency injection, consider creating
        ///         <see cref="DbContext" /> instances directly with its constructor. The
        ///         <see cref="DbContext.OnConfiguring" /> method can then be overridden to configure
        ///         the PostgreSQL provider and connection string.
        ///     </para>
        ///     <para>
        ///         Calling this method no-ops if the same options have already been registered
        ///         with <see cref="IServiceCollection" />. To dynamically switch context options for the same
        ///         <see cref="DbContext" /> type consider registering an <see cref="IDbContextFactory{TContext}" />.
        ///     </para>
        ///     <para>
        ///         To use <see cref="DbContext" /> with named connection string in an ASP.NET Core application, see
        ///         https://go.microsoft.com/fwlink/?linkid=851728.
        ///     </para>
        /// </summary>
        /// <typeparam name="TContext"> The <see cref="DbContext" /> type to be registered. </typeparam>
        /// <param name="serviceCollection"> The <see cref="IServiceCollection" /> to add services to. </param>
        /// <param name="connectionString"> The connection string of the database to connect to. </param>
        /// <param name="PostgreSQLOptionsAction"> An optional action to allow additional PostgreSQL specific configuration. </param>
        /// <param name="optionsAction"> An optional action to configure the <see cref="DbContextOptions" /> for the context. </param>
        /// <returns> The same service collection so that multiple calls can be chained. </returns>
        public static IServiceCollection AddPostgreSQL<TContext>(
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<PostgreSQLDbContextOptionsBuilder> PostgreSQLOptionsAction = null,
            Action<DbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
        => serviceCollection.AddDbContext<TContext>(
            (serviceProvider, options) =>
            {
                // The caller's optionsAction runs first, so the UsePostgreSQL call below is
                // applied after anything it configures.
                optionsAction?.Invoke(options);
                options.UsePostgreSQL(connectionString, PostgreSQLOptionsAction);
            }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);


        /// <summary>
        ///     <para>
        ///         Registers the given Entity Framework <see cref="DbContext" /> as a service in the <see cref="IServiceCollection" />
        ///         and configures it to connect to a PostgreSQL database.
        ///     </para>
        ///     <para>
        ///         Use this method when using dependency injection in your application, such as with ASP.NET.
        ///         For applications that don't use dependency injection, consider creating <see cref="DbContext" />
        ///         instances directly with its constructor. The <see cref="DbContext.OnConfiguring" /> method can then be
        ///         overridden to configure the PostgreSQL provider and connection string.
        ///     </para>
        /// </summary>
        /// <param name="serviceCollection"> The <see cref="IServiceCollection" /> to add services to. </param>
        /// <returns> The same service collection so that multiple calls can be chained. </returns>
        public static IServiceCollection AddEntityFrameworkPostgreSQL(
            this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }

            // TryAdd only registers a service when none exists yet, so registrations made before
            // this call take precedence.
            new EntityFrameworkRelationalServicesBuilder(serviceCollection)
                .TryAdd<IAggregateMethodCallTranslatorProvider, CDataAggregateMethodCallTranslatorProvider>()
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
                .TryAdd<IDatabaseProvider, DatabaseProvider<Infrastructure.Internal.PostgreSQLOptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, PostgreSQLSqlGeneratorHelper>()
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<ICDataUpdateSqlGenerator>())
                .TryAdd<IModificationCommandBatchFactory, PostgreSQLMidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, PostgreSQLCommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IPostgreSQLConnection>())
                .TryAdd<IMigrationsSqlGenerator, CDataMigrationsSqlGenerator>()
                .TryAdd<IRelationalDatabaseCreator, CDataDatabaseCreator>()
                .TryAdd<IHistoryRepository, CDataHistoryRepository>()
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<ISingletonOptions, IPostgreSQLOptions>(p => p.GetService<IPostgreSQLOptions>())
                .TryAddProviderSpecificServices(map => map
                    .TryAddSingleton<ICDataUpdateSqlGenerator, CDataUpdateSqlGenerator>()
                    .TryAddSingleton<IPostgreSQLOptions, PostgreSQLOptions>()
                    .TryAddScoped<IPostgreSQLConnection, PostgreSQLRelationalConnection>())
                .TryAddCoreServices();

            // Returns the same collection so calls can be chained.
            return serviceCollection;
        }
    }
}
