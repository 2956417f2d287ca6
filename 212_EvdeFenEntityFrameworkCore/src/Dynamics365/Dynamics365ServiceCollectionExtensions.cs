/*
 * Wires the Dynamics365 provider into dependency injection. AddDynamics365 registers a DbContext
 * whose options select this provider. AddEntityFrameworkDynamics365 registers the provider's
 * implementations of EF Core relational services: mostly shared CData types, plus Dynamics365
 * command building, batching, SQL helper, connection and options. Several EF contracts are
 * forwarded to provider-specific registrations so that one instance serves both, and the remaining
 * defaults come from TryAddCoreServices last.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.Dynamics365.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Dynamics365.Storage;
using EvdeFen.EntityFrameworkCore.Dynamics365.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Dynamics365.Update.Internal;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;

using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;

using Microsoft.Extensions.DependencyInjection;


namespace EvdeFen.EntityFrameworkCore.Dynamics365
{
    using EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure.Internal;
    using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
    using EvdeFen.EntityFrameworkCore.Migrations;
    using EvdeFen.EntityFrameworkCore.Query;
    using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
    using EvdeFen.EntityFrameworkCore.Query.Internal;
    using EvdeFen.EntityFrameworkCore.Query.Sql;
    using EvdeFen.EntityFrameworkCore.Sync.Internal;
    using EvdeFen.EntityFrameworkCore.Update.Internal;
    using EvdeFen.EntityFrameworkCore.ValueGeneration;
    using EvdeFen.EntityFrameworkCore.Storage;
    using EvdeFen.EntityFrameworkCore.Storage.Internal;
    using EvdeFen.EntityFrameworkCore.Infrastructure;
    using EvdeFen.EntityFrameworkCore.SqlServer.ValueGeneration.Internal;
    using EvdeFen.EntityFrameworkCore.Utilities;
    using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Storage;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
    using Microsoft.EntityFrameworkCore.Update;
    using Microsoft.EntityFrameworkCore;
    using System.Data.Common;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.Extensions.Logging;
    using EvdeFen.EntityFrameworkCore.Infrastructure.Internal;

    /// <summary>
    /// CData Dynamics365-specific extension methods for <see cref="IServiceCollection" />.
    /// </summary>
    public static class Dynamics365ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers TContext through AddDbContext. The options lambda runs whenever the context's
        /// options are built, applying the caller's general callback first and the provider
        /// selection after it.
        /// </summary>
        public static IServiceCollection AddDynamics365<TContext>(
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<Dynamics365DbContextOptionsBuilder>? Dynamics365OptionsAction = null,
            Action<DbContextOptionsBuilder>? optionsAction = null)
            where TContext : DbContext =>
        serviceCollection.AddDbContext<TContext>((serviceProvider, options) =>
        {
            // Runs before UseDynamics365, so the provider settings are layered on top of whatever
            // the caller configured. A null callback is skipped.
            optionsAction?.Invoke(options);
            // Passes the optional Dynamics365-specific callback along with the connection string.
            options.UseDynamics365(connectionString, Dynamics365OptionsAction);
        });

        /// <summary>
        /// Configures the services that the CData EntityFrameworkCore Dynamics365 provider needs to operate.
        /// </summary>
        public static IServiceCollection AddEntityFrameworkDynamics365(this IServiceCollection serviceCollection)
        {

            // Fails with ArgumentNullException before any builder is created.
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }

            // TryAdd registers only when that EF contract has no registration yet. The three
            // lambda registrations forward IUpdateSqlGenerator, IRelationalConnection and
            // ISingletonOptions to services added in TryAddProviderSpecificServices. As a result,
            // EF resolves the same CDataUpdateSqlGenerator singleton, the same scoped
            // Dynamics365RelationalConnection, and the Dynamics365Options singleton that EF
            // initializes and validates. TryAddCoreServices comes last and fills every contract
            // not already set.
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
                .TryAdd<IDatabaseProvider, DatabaseProvider<Dynamics365OptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, Dynamics365SqlGeneratorHelper>()
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<EvdeFen.EntityFrameworkCore.Update.IUpdateSqlGenerator>())
                .TryAdd<IModificationCommandBatchFactory, Dynamics365MidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, Dynamics365CommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IDynamics365Connection>())
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<ISingletonOptions, IDynamics365Options>(p => p.GetService<IDynamics365Options>())
                .TryAddProviderSpecificServices(
                    map => map
                        .TryAddSingleton<EvdeFen.EntityFrameworkCore.Update.IUpdateSqlGenerator, EvdeFen.EntityFrameworkCore.Update.CDataUpdateSqlGenerator >()
                        .TryAddSingleton<IDynamics365Options, Dynamics365Options>()
                        .TryAddScoped<IDynamics365Connection, Dynamics365RelationalConnection>()
                )
                .TryAddCoreServices();

                // Returns the same collection so calls can be chained.
                return serviceCollection;
            }
        }
    }
