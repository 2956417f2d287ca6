/*
 * Provides the UseJSON extension methods that turn a DbContext's options over to the JSON
 * provider, using either a connection string or an existing DbConnection. Each overload checks its
 * arguments and stores an updated JSONOptionsExtension. It then makes ambient-transaction warnings
 * throw and finally runs the caller's provider-specific callback. JSONOptions, a singleton, copies
 * the enhanced-SQL flag from those options and checks that later contexts ask for the same value.
 */
using System;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
	public static class JSONDbContextOptionsExtensions
	{
		public static DbContextOptionsBuilder UseJSON(
			this DbContextOptionsBuilder optionsBuilder,
			string connectionString,
			Action<JSONDbContextOptionsBuilder>? optionsAction = null)
		{
			if (optionsBuilder == null)
				throw new ArgumentNullException(nameof(optionsBuilder));

			// An empty string is rejected with the same exception type as null.
			if (string.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));

			// An existing extension is reused, so a second UseJSON call keeps settings such as
			// SupportEnhancedSql. WithConnectionString returns a copy, which AddOrUpdateExtension
			// puts in place of the stored extension.
			RelationalOptionsExtension extension = optionsBuilder.Options.FindExtension<JSONOptionsExtension>() ?? new JSONOptionsExtension();
			extension = extension.WithConnectionString(connectionString);

			((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
			ConfigureWarnings(optionsBuilder);

			// This runs after the extension is registered, so UseEnhancedSql changes the extension
			// just stored rather than creating a separate one.
			optionsAction?.Invoke(new JSONDbContextOptionsBuilder(optionsBuilder));

			return optionsBuilder;
		}

		/// <summary>
		/// The generic overload delegates to the non-generic one and casts the result back, which
		/// is valid because the same builder instance is returned.
		/// </summary>
		public static DbContextOptionsBuilder<TContext> UseJSON<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString, Action<JSONDbContextOptionsBuilder>? optionsAction = null)
			where TContext : DbContext
			=> (DbContextOptionsBuilder<TContext>)UseJSON((DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

		public static DbContextOptionsBuilder UseJSON(this DbContextOptionsBuilder optionsBuilder, DbConnection connection, Action<JSONDbContextOptionsBuilder>? optionsAction = null)
		{
			if (optionsBuilder == null)
				throw new ArgumentNullException(nameof(optionsBuilder));
			if (connection == null)
				throw new ArgumentNullException(nameof(connection));

			RelationalOptionsExtension extension = optionsBuilder.Options.FindExtension<JSONOptionsExtension>() ?? new JSONOptionsExtension();
			extension = extension.WithConnection(connection);

			((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
			ConfigureWarnings(optionsBuilder);

			optionsAction?.Invoke(new JSONDbContextOptionsBuilder(optionsBuilder));

			return optionsBuilder;
		}

		public static DbContextOptionsBuilder<TContext> UseJSON<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, DbConnection connection, Action<JSONDbContextOptionsBuilder>? optionsAction = null)
			where TContext : DbContext
			=> (DbContextOptionsBuilder<TContext>)UseJSON((DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);


		private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
		{
			var coreOptionsExtension = optionsBuilder.Options.FindExtension<CoreOptionsExtension>()
				?? new CoreOptionsExtension();

			// TryWithExplicit sets the behavior only when none was set explicitly. A caller's own
			// setting for AmbientTransactionWarning is kept; otherwise the warning becomes an
			// exception.
			coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
				coreOptionsExtension.WarningsConfiguration.TryWithExplicit(RelationalEventId.AmbientTransactionWarning, WarningBehavior.Throw));

			((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
		}
	}
}

namespace EvdeFen.EntityFrameworkCore.JSON
{
	public class JSONOptions : IJSONOptions
	{
		public bool SupportEnhancedSql { get; private set; }

		public void Initialize(IDbContextOptions options)
		{
			var CdataEFCoreOptions = options.FindExtension<JSONOptionsExtension>() ?? new JSONOptionsExtension();

			// A missing extension or an unset flag both give true.
			SupportEnhancedSql = CdataEFCoreOptions.SupportEnhancedSql ?? true;
		}
		public void Validate(IDbContextOptions options)
		{
			var CdataEFCoreOptions = options.FindExtension<JSONOptionsExtension>() ?? new JSONOptionsExtension();

			// The same null-as-true rule applies here as in Initialize. An instance initialized
			// with false fails validation against options that leave the flag unset.
			if (SupportEnhancedSql != (CdataEFCoreOptions.SupportEnhancedSql ?? true))
				throw new InvalidOperationException($"Singleton {nameof(JSONOptions)} has been modified");
		}
	}
}
