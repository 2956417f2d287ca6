/*
 * Dependency-injection wiring for the provider. AddSendGrid registers a DbContext whose options
 * the caller adjusts first, after which UseSendGrid applies the SendGrid setup.
 * AddEntityFrameworkSendGrid, reached from SendGridOptionsExtension.ApplyServices, maps EF's
 * relational service interfaces to the CData and SendGrid implementations. Every mapping uses
 * TryAdd, so a service registered earlier is kept. Three services are registered twice: the
 * IUpdateSqlGenerator, IRelationalConnection and ISingletonOptions entries are factories that
 * resolve the provider-specific singleton or scoped service registered in the map callback. As a
 * result, one instance serves both the EF interface and the provider interface within its
 * lifetime.
 */
using System;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage;
using EvdeFen.EntityFrameworkCore.SendGrid.Update.Internal;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EvdeFen.EntityFrameworkCore.SendGrid
{
    public static class SendGridServiceCollectionExtensions
    {
        public static IServiceCollection AddSendGrid<TContext>(
            this IServiceCollection serviceCollection,
            string connectionString,
            Action<SendGridDbContextOptionsBuilder> SendGridOptionsAction = null,
            Action<DbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
        {
            return serviceCollection.AddDbContext<TContext>((
                serviceProvider,
                options) =>
            {
                // The caller's general options run first. UseSendGrid runs second, so its
                // connection and warning settings are applied after anything set there.
                optionsAction?.Invoke(options);
                Microsoft.EntityFrameworkCore.SendGridDbContextOptionsExtensions.UseSendGrid(options, connectionString, SendGridOptionsAction);
            });
        }
        
        /// <summary>
        /// Registration order matters. The explicit TryAdds claim their slots first, the
        /// provider-specific services follow, and TryAddCoreServices fills whatever relational and
        /// core services are still unregistered. If TryAddCoreServices ran earlier, EF's defaults
        /// would take those slots and the CData versions would be skipped.
        /// </summary>
        public static IServiceCollection AddEntityFrameworkSendGrid(
            this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
                throw new ArgumentNullException(nameof (serviceCollection));
            new EntityFrameworkRelationalServicesBuilder(serviceCollection)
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
                .TryAdd<IDatabaseProvider, DatabaseProvider<SendGridOptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, SendGridSqlGeneratorHelper>()
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>((Func<IServiceProvider, IUpdateSqlGenerator>) (p => p.GetService<Annotations.IUpdateSqlProvider>()))
                .TryAdd<IModificationCommandBatchFactory, SendGridMidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, SendGridCommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>((Func<IServiceProvider, IRelationalConnection>) (p => p.GetService<ISendGridConnection>()))
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<ISingletonOptions, ISendGridOptions>((Func<IServiceProvider, ISendGridOptions>) (p => p.GetService<ISendGridOptions>()))
                .TryAddProviderSpecificServices((Action<ServiceCollectionMap>) (map =>
                {
                    map.TryAddSingleton<Annotations.IUpdateSqlProvider, CDataUpdateSqlGenerator>();
                    map.TryAddSingleton<ISendGridOptions, SendGridOptions>();
                    map.TryAddScoped<ISendGridConnection, SendGridRelationalConnection>();
                })).TryAddCoreServices();
            return serviceCollection;
        }
    }
}
