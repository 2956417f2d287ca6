/*
 * Wires the JSON provider into dependency injection. AddJSON registers a DbContext whose options
 * are built by UseJSON. AddEntityFrameworkJSON, which the options extension calls from
 * ApplyServices, maps EF Core relational service interfaces to the provider's implementations and
 * then fills the rest with EF defaults. Several interfaces are forwarded rather than built
 * directly, so one registered instance serves under two service types.
 */
using System;
using Annotations;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.JSON;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.JSON.Storage;
using EvdeFen.EntityFrameworkCore.JSON.Update.Internal;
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

namespace EvdeFen.EntityFrameworkCore.JSON
{
	public static class JSONServiceCollectionExtensions
	{
		public static IServiceCollection AddJSON<TContext>(
			this IServiceCollection serviceCollection,
			string connectionString,
			Action<JSONDbContextOptionsBuilder>? JSONOptionsAction = null,
			Action<DbContextOptionsBuilder>? optionsAction = null)
			where TContext : DbContext
		   => serviceCollection.AddDbContext<TContext>((serviceProvider, options) =>
		   {
			   // The caller's general options run first and UseJSON runs after them, so the
			   // connection string passed here is the one that ends up on the JSON extension.
			   optionsAction?.Invoke(options);

			   options.UseJSON(connectionString, JSONOptionsAction);
		   });

		/// <summary>
		/// Every registration uses TryAdd, so a service the caller has already registered is kept
		/// rather than replaced.
		/// </summary>
		public static IServiceCollection AddEntityFrameworkJSON(this IServiceCollection serviceCollection)
		{
			if (serviceCollection == null)
				throw new ArgumentNullException(nameof(serviceCollection));

			// IUpdateSqlGenerator resolves through ISqlUpdateHelper, IRelationalConnection through
			// the scoped IJSONConnection, and ISingletonOptions through the IJSONOptions
			// singleton. EF Core therefore calls Initialize and Validate on the same JSONOptions
			// instance the provider reads. The provider-specific map supplies those three backing
			// registrations. TryAddCoreServices comes last so that the provider's entries, already
			// present, take priority over the defaults it adds.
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
				.TryAdd<IDatabaseProvider, DatabaseProvider<JSONOptionsExtension>>()
				.TryAdd<IValueGeneratorCache, CDataValueGeneratorCache>()
				.TryAdd<ISqlGenerationHelper, JSONSqlGeneratorHelper>()
				.TryAdd<IModelValidator, CDataModelValidator>()
				.TryAdd<IQueryCompilationContextFactory, CDataCompilationContextFactory>()
				.TryAdd<IQuerySqlGeneratorFactory, CDataQuerySqlGeneratorFactory>()
				.TryAdd<IModificationCommandBatchFactory, JSONMidificationCommandBatchFactory>()
				.TryAdd<IUpdateSqlGenerator>(p => p.GetService<ISqlUpdateHelper>())
				.TryAdd<IRelationalCommandBuilderFactory, JSONCommandBuilderFactory>()
				.TryAdd<IValueGeneratorSelector, CDataValueGeneratorSelector>()
				.TryAdd<IRelationalConnection>(p => p.GetService<IJSONConnection>())
				.TryAdd<ICompiledQueryCacheKeyGenerator, CDataCompiledQueryCacheKeyGenerator>()
				.TryAdd<ISingletonOptions, IJSONOptions>(p => p.GetService<IJSONOptions>())

				.TryAddProviderSpecificServices(map => map
					.TryAddSingleton<ISqlUpdateHelper, CDataUpdateSqlGenerator>()

					.TryAddSingleton<IJSONOptions, JSONOptions>()

					.TryAddScoped<IJSONConnection, JSONRelationalConnection>())
					
				.TryAddCoreServices();
			// Returned so that calls can be chained.
			return serviceCollection;
		}
	}
}
