/*
 * Wires the XML provider into dependency injection. AddXML registers a DbContext whose options
 * receive the caller's general settings first and then the XML provider through UseXML.
 * AddEntityFrameworkXML, which XMLOptionsExtension.ApplyServices calls, maps EF Core's relational
 * service contracts to the CData and XML implementations. It then adds the provider's own services
 * and finally fills the remaining slots with core defaults.
 */
using Annotations;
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
using EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.XML.Scaffolding.Internal;
using EvdeFen.EntityFrameworkCore.XML.Storage;
using EvdeFen.EntityFrameworkCore.XML.Update.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.ValueGeneration.Internal;
using Microsoft.Extensions.DependencyInjection;
using System;
using EvdeFen.EntityFrameworkCore.Query.ExpressionVisitors.Internal;
using EvdeFen.EntityFrameworkCore.XML.Storage.Internal;


namespace EvdeFen.EntityFrameworkCore.XML
{
    public static class XMLServiceCollectionExtensions
    {


        /// <summary>
        /// XMLOptionsAction goes to UseXML's typed builder and optionsAction to the plain options
        /// builder. The service-provider argument of the AddDbContext overload used here is
        /// ignored.
        /// </summary>
        public static IServiceCollection AddXML<TContext>(
            this IServiceCollection serviceCollection, 
            string connectionString,
            Action<XMLDbContextOptionsBuilder> XMLOptionsAction = null,
            Action<DbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => serviceCollection.AddDbContext<TContext>((_, options) =>
            {
                // Runs before UseXML, so general settings are in place first. A UseXML call made
                // inside it is updated rather than duplicated, because UseXML reuses an existing
                // extension.
                optionsAction?.Invoke(options);
                XMLDbContextOptionsExtensions.UseXML(options, connectionString, XMLOptionsAction);
            });
         

        /// <summary>
        /// Called from XMLOptionsExtension.ApplyServices when EF Core builds its internal service
        /// provider. IRelationalConnection forwards to the scoped IXMLConnection, so both resolve
        /// to one instance per scope. IUpdateSqlGenerator forwards to the singleton
        /// IDataUpdateSqlGenerator, so both share one instance. ISingletonOptions forwards to
        /// IXMLOptions, so the Initialize and Validate calls that EF Core makes reach the same
        /// XMLOptions that other services receive.
        /// </summary>
        public static IServiceCollection AddEntityFrameworkXML(this IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
            {
                throw new ArgumentNullException(nameof(serviceCollection));
            }
            
            // TryAdd registers a service only when its type has no registration yet, so anything
            // added to the collection earlier wins over these defaults. The provider-specific
            // block registers services EF Core has no contract for, with explicit lifetimes:
            // singletons for the update SQL generator and the options, scoped for the connection.
            // TryAddCoreServices runs last, so the relational and core defaults fill only the
            // slots left empty here.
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
                .TryAdd<IDatabaseProvider, DatabaseProvider<XMLOptionsExtension>>()
                .TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
                .TryAdd<ISqlGenerationHelper, XMLSqlGeneratorHelper>()
                .TryAdd<IModelValidator, CDataModelValidator>()
                .TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
                .TryAdd<IUpdateSqlGenerator>(p => p.GetService<IDataUpdateSqlGenerator>())
                .TryAdd<IModificationCommandBatchFactory, XMLMidificationCommandBatchFactory>()
                .TryAdd<IRelationalCommandBuilderFactory, XMLCommandBuilderFactory>()
                .TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
                .TryAdd<IRelationalConnection>(p => p.GetService<IXMLConnection>())
                .TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
                .TryAdd<ISingletonOptions, IXMLOptions>(p => p.GetService<IXMLOptions>())

                .TryAddProviderSpecificServices(serviceMap => serviceMap                             
                    .TryAddSingleton<IDataUpdateSqlGenerator, CDataUpdateSqlGenerator>()
                    .TryAddSingleton<IXMLOptions, XMLOptions>()
                    .TryAddScoped<IXMLConnection, XMLRelationalConnection>()
                )

                .TryAddCoreServices();

            return serviceCollection;
        }

    }
}
