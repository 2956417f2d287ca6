/*
 * Registers the Square provider with dependency injection. AddSquare registers a scoped DbContext
 * whose options call UseSquare. AddEntityFrameworkSquare fills the EF Core internal service
 * collection with the provider's implementations. ApplyServices on SquareOptionsExtension calls
 * AddEntityFrameworkSquare when EF Core builds its internal provider. Two framework services, the
 * update SQL generator and the relational connection, resolve through provider-specific interfaces
 * registered in the same chain.
 */
using System;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Square.Storage;
using EvdeFen.EntityFrameworkCore.Square.Update.Internal;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Square
{
    /// <summary>
    /// Extension methods for <see cref="IServiceCollection" /> setting up Cdata Square EFCore services in an <see cref="IServiceCollection" />.
    /// </summary>
    public static class SquareServiceCollectionExtensions
    {
        /// <summary>
        /// The method to add all needed Square EFCore services.
        /// </summary>
        /// <param name="serviceCollection">The service collection being extended with services.</param>
        /// <typeparam name="TContext"> The <see cref="DbContext" /> Type to be configured. </typeparam>
        /// <returns>The service collection being extended.</returns>
        public static IServiceCollection AddSquare<TContext>
        (
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<SquareDbContextOptionsBuilder>? SquareOptionsAction = null,
            Action<DbContextOptionsBuilder>? optionsAction = null)
            where TContext : DbContext
        {
            // The options lambda runs for each new scoped context instance.
            return serviceCollection.AddDbContext<TContext>(
                (serviceProvider, options) =>
                {
                    // The caller's general options run first. UseSquare then finds any Square
                    // extension they added, updates it with the connection string and applies its
                    // own warning setting, so those override earlier values.
                    optionsAction?.Invoke(options);

                    // SquareOptionsAction reaches a SquareDbContextOptionsBuilder, for example to
                    // call UseEnhancedSql.
                    options.UseSquare(connectionString, SquareOptionsAction);
                }
                , contextLifetime: ServiceLifetime.Scoped);
        }

        /// <summary>
        /// Uses TryAdd throughout, so a service already registered for an interface keeps its
        /// registration and the provider's type is skipped.
        /// </summary>
        public static IServiceCollection AddEntityFrameworkSquare(this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
                throw new ArgumentNullException(nameof(serviceCollection));

            // IUpdateSqlGenerator and IRelationalConnection are registered as factories that
            // resolve ICDataUpdateSqlGenerator and ISquareConnection, so both names return the
            // same instance in their scope. ISingletonOptions points at the singleton
            // ISquareOptions, which lets EF Core call its Initialize and Validate. Those three
            // provider interfaces get concrete types in TryAddProviderSpecificServices: the
            // generator and options as singletons, the connection as scoped. TryAddCoreServices
            // comes last and fills every relational and core service not yet registered with EF
            // Core's defaults.
            new EntityFrameworkRelationalServicesBuilder(serviceCollection)
            .TryAdd<IRelationalDatabaseCreator, EvdeFen.EntityFrameworkCore.Storage.CDataDatabaseCreator>()
            .TryAdd<LoggingDefinitions, EvdeFen.EntityFrameworkCore.Infrastructure.CDataLoggingDefinitions>()
            .TryAdd<IProviderConventionSetBuilder, EvdeFen.EntityFrameworkCore.Metadata.Conventions.CDataConventionSetBuilder>()
            .TryAdd<IMemberTranslatorProvider, EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators.CDataCompositeMemberTranslator>()
            .TryAdd<IMethodCallTranslatorProvider, EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators.CDataCompositeMethodCallTranslator>()
            .TryAdd<IRelationalTypeMappingSource, EvdeFen.EntityFrameworkCore.Storage.Internal.CDataRelationalTypeMappingSource>()
            .TryAdd<IRelationalSqlTranslatingExpressionVisitorFactory, EvdeFen.EntityFrameworkCore.Query.Internal.CDataExpressionVisitorFactory>()
            .TryAdd<IRelationalTransactionFactory, EvdeFen.EntityFrameworkCore.Storage.Internal.CDataTransactionFactory>()
            .TryAdd<IRelationalAnnotationProvider, EvdeFen.EntityFrameworkCore.Migrations.CDataAnnotationProvider>()
            .TryAdd<IRelationalParameterBasedSqlProcessorFactory, EvdeFen.EntityFrameworkCore.Query.Internal.CDataParameterBasedSqlProcessorFactory>()
            .TryAdd<IDatabaseProvider, DatabaseProvider<SquareOptionsExtension>>()
            .TryAdd<IValueGeneratorCache, EvdeFen.EntityFrameworkCore.ValueGeneration.CDataValueGeneratorCache>()
            .TryAdd<ISqlGenerationHelper, EvdeFen.EntityFrameworkCore.Storage.SquareSqlGeneratorHelper>()
            .TryAdd<IModelValidator, EvdeFen.EntityFrameworkCore.Infrastructure.CDataModelValidator>()
            .TryAdd<IQueryCompilationContextFactory, EvdeFen.EntityFrameworkCore.Query.CDataCompilationContextFactory>()
            .TryAdd<IQuerySqlGeneratorFactory, EvdeFen.EntityFrameworkCore.Query.Sql.CDataQuerySqlGeneratorFactory>()
            .TryAdd<IUpdateSqlGenerator>(p => p.GetService<ICDataUpdateSqlGenerator>())
            .TryAdd<IModificationCommandBatchFactory, EvdeFen.EntityFrameworkCore.Square.Update.Internal.SquareMidificationCommandBatchFactory>()
            .TryAdd<IRelationalCommandBuilderFactory, EvdeFen.EntityFrameworkCore.Square.Storage.SquareCommandBuilderFactory>()
            .TryAdd<IValueGeneratorSelector, EvdeFen.EntityFrameworkCore.ValueGeneration.CDataValueGeneratorSelector>()
            .TryAdd<IRelationalConnection>(p => p.GetService<ISquareConnection>())
            .TryAdd<ICompiledQueryCacheKeyGenerator, EvdeFen.EntityFrameworkCore.Query.CDataCompiledQueryCacheKeyGenerator>()
            .TryAdd<ISingletonOptions, ISquareOptions>(p => p.GetService<ISquareOptions>())
            .TryAddProviderSpecificServices(map => map
                .TryAddSingleton<ICDataUpdateSqlGenerator, EvdeFen.EntityFrameworkCore.Update.CDataUpdateSqlGenerator>()
                .TryAddSingleton<ISquareOptions, SquareOptions>()
                .TryAddScoped<ISquareConnection, EvdeFen.EntityFrameworkCore.Square.Storage.SquareRelationalConnection>()
            )
            .TryAddCoreServices();

            // Returns the same collection for chaining.
            return serviceCollection;
        }
    }
}
