using System;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Update.Internal;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Query;
using EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using cos240Q;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject;

/// <summary>
/// Extensions class with methods for setting up EF Core CData for Microsoft Project
/// on a <see cref="IServiceCollection" />.
/// </summary>
public static class MicrosoftProjectServiceCollectionExtensions
{
    /// <summary>
    /// Adds Microsoft Project option configuration in a <see cref="DbContext"/>.
    /// </summary>
    /// <typeparam name="TContext">The type of context to be registered.</typeparam>
    /// <param name="serviceCollection">The collection to register the options with.</param>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="MicrosoftProjectOptionsAction">An optional action to allow additional
    ///   CData-specific configuration.</param>
    /// <param name="optionsAction">An optional action to allow additional EF Core-specific configuration.</param>
    /// <returns>The service collection so that additional calls can be chained.</returns>
    public static IServiceCollection AddMicrosoftProject<TContext>(this IServiceCollection serviceCollection, string connectionString, Action<MicrosoftProjectDbContextOptionsBuilder>? MicrosoftProjectOptionsAction = null, Action<DbContextOptionsBuilder>? optionsAction = null) where TContext : DbContext
        => serviceCollection.AddDbContext<TContext>((serviceProvider, options) =>
        {
            // The caller's EF Core options run first, so the provider setup below is applied last
            // and wins over any conflicting settings.
            optionsAction?.Invoke(options);
            // The provider is configured inside the factory delegate, so the connection string is
            // captured and applied each time options are built.
            options.UseMicrosoftProject(connectionString, MicrosoftProjectOptionsAction);
        });

    /// <summary>
    /// Adds the services required by the Microsoft Project provider for Entity Framework Core
    /// to the <see cref="IServiceCollection" />.
    /// </summary>
    /// <param name="serviceCollection">The <see cref="IServiceCollection" /> to add services to.</param>
    /// <returns>
    ///     The same service collection so that multiple calls can be chained.
    /// </returns>
    public static IServiceCollection AddEntityFrameworkMicrosoftProject(this IServiceCollection serviceCollection)
    {
        // Unlike AddMicrosoftProject, this overload checks its argument explicitly.
        if (serviceCollection == null)
            throw new ArgumentNullException("serviceCollection");
        // TryAdd registers a service only when none is present, so services added earlier by the
        // application take precedence over these defaults.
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
        .TryAdd<IDatabaseProvider, DatabaseProvider<MicrosoftProjectOptionsExtension>>()
        .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
        .TryAdd<ISqlGenerationHelper, MicrosoftProjectSqlGeneratorHelper>()
        .TryAdd<IModelValidator, CDataModelValidator>()
        .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
        .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
        .TryAdd<IUpdateSqlGenerator>(p => p.GetService<IProviderUpdateSqlGenerator>())
        .TryAdd<IModificationCommandBatchFactory, MicrosoftProjectMidificationCommandBatchFactory>()
        .TryAdd<IRelationalCommandBuilderFactory, MicrosoftProjectCommandBuilderFactory>()
        .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
        .TryAdd<IRelationalConnection>(p => p.GetService<IMicrosoftProjectConnection>())
        .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
        .TryAdd<ISingletonOptions, IMicrosoftProjectOptions>(p => p.GetService<IMicrosoftProjectOptions>())
        .TryAddProviderSpecificServices(map => map
                .TryAddSingleton<IProviderUpdateSqlGenerator, CDataUpdateSqlGenerator>()
                .TryAddSingleton<IMicrosoftProjectOptions, MicrosoftProjectOptions>()
                .TryAddScoped<IMicrosoftProjectConnection, MicrosoftProjectRelationalConnection>())
        .TryAddCoreServices();
        // Returns the same collection so further registrations can be chained.
        return serviceCollection;
    }
}
