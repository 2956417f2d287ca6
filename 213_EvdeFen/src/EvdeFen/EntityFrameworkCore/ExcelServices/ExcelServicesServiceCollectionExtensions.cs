/*
 * Wires the provider into dependency injection. AddExcelServices registers a context whose options
 * are built with UseExcelServices. AddEntityFrameworkExcelServices is called by the options
 * extension's ApplyServices when EF Core builds its internal provider; it maps EF Core's
 * relational service interfaces to the provider's implementations. Some interfaces are forwarded
 * to provider-specific registrations, so that one instance serves both, and the core defaults are
 * added last to fill whatever remains.
 */
using System;
using EvdeFen.EntityFrameworkCore.ExcelServices.Storage;
using EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.ExcelServices.Scaffolding.Internal;
using EvdeFen.EntityFrameworkCore.ExcelServices.Storage.Internal;
using EvdeFen.EntityFrameworkCore.ExcelServices.Update.Internal;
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
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Dto.TypeMappings;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.ExcelServices 
{
    public static class ExcelServicesServiceCollectionExtensions
    {
        public static IServiceCollection AddExcelServices<TContext>(
            [NotNull] this IServiceCollection serviceCollection,
            [NotNull] string connectionString,
            [CanBeNull] Action<ExcelServicesDbContextOptionsBuilder> ExcelServicesOptionsAction = null,
            [CanBeNull] Action<DbContextOptionsBuilder> optionsAction = null) where TContext : DbContext
        {
            return serviceCollection.AddDbContext<TContext>((serviceProvider, options) =>
            {
                // The general options action runs first. UseExcelServices then reuses any provider
                // extension that action added and sets this connection string on it, so this
                // connection string wins.
                optionsAction?.Invoke(options);
                options.UseExcelServices(connectionString, ExcelServicesOptionsAction);
            });
        }

        public static IServiceCollection AddEntityFrameworkExcelServices(
            [NotNull] this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }

            // Each call is a TryAdd, which registers only when the service type is still
            // unregistered. So registrations made before this method win, a second call adds
            // nothing, and these provider entries win over the defaults that TryAddCoreServices
            // adds at the end. The factory entries for IUpdateSqlGenerator, IRelationalConnection
            // and ISingletonOptions resolve the services registered inside
            // TryAddProviderSpecificServices. As a result, the same singleton generator, scoped
            // connection and singleton options object serve both interfaces. The ISingletonOptions
            // entry is what lets EF Core call Initialize and Validate on ExcelServicesOptions.
            new EntityFrameworkRelationalServicesBuilder(serviceCollection).TryAdd<IRelationalDatabaseCreator, CDataDatabaseCreator>()
                .TryAdd<LoggingDefinitions, CDataLoggingDefinitions>()
                .TryAdd<IProviderConventionSetBuilder, CDataConventionSetBuilder>()
                .TryAdd<IMemberTranslatorProvider, CDataCompositeMemberTranslator>()
                .TryAdd<IMethodCallTranslatorProvider, CDataCompositeMethodCallTranslator>()
                .TryAdd<IRelationalTypeMappingSource, CDataRelationalTypeMappingSource>()
                .TryAdd<IRelationalSqlTranslatingExpressionVisitorFactory, CDataExpressionVisitorFactory>()
                .TryAdd<IRelationalTransactionFactory, CDataTransactionFactory>()
                .TryAdd<IRelationalAnnotationProvider, CDataAnnotationProvider>()
                .TryAdd<IRelationalParameterBasedSqlProcessorFactory, CDataParameterBasedSqlProcessorFactory>()
                .TryAdd<IDatabaseProvider, DatabaseProvider<ExcelServicesOptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, ExcelServicesSqlGeneratorHelper>()

                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<ICDataUpdateSqlGenerator>())
                .TryAdd<IModificationCommandBatchFactory, ExcelServicesMidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, ExcelServicesCommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IExcelServicesConnection>())
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()

                .TryAdd<ISingletonOptions, IExcelServicesOptions>(p => p.GetService<IExcelServicesOptions>())

                .TryAddProviderSpecificServices(
                    b => b
                        .TryAddSingleton<ICDataUpdateSqlGenerator, CDataUpdateSqlGenerator>()
                        .TryAddSingleton<IExcelServicesOptions, ExcelServicesOptions>()
                        .TryAddScoped<IExcelServicesConnection, ExcelServicesRelationalConnection>()
                )
                .TryAddCoreServices();
            
            // Returns the same collection so calls can be chained.
            return serviceCollection;
        }
    }
}
