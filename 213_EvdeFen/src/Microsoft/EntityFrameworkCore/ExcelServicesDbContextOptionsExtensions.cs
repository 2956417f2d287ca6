/*
 * Entry points for choosing this provider on a DbContextOptionsBuilder, either from a connection
 * string or from an existing DbConnection. Each has a generic overload that returns the typed
 * builder. Every call adds or updates the provider's options extension, makes ambient transactions
 * throw by default, and then runs the caller's provider-specific action. The action runs last so
 * that its settings land on the extension that already holds the connection.
 */
using System;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
    public static class ExcelServicesDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseExcelServices(
            [NotNull] this DbContextOptionsBuilder optionsBuilder,
            [NotNull] string connectionString,
            [CanBeNull] Action<ExcelServicesDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }

            // An empty string is rejected as well, and it is reported with ArgumentNullException
            // just like null.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // Reusing an extension that is already present keeps its earlier settings, such as the
            // enhanced-SQL flag. WithConnectionString returns a clone, and AddOrUpdateExtension
            // replaces the old instance with it.
            var extension = (optionsBuilder.Options.FindExtension<ExcelServicesOptionsExtension>()
                            ?? new ExcelServicesOptionsExtension())
                .WithConnectionString(connectionString);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            // The wrapper writes through to the same options builder, so settings made here update
            // the extension just added.
            optionsAction?.Invoke(new ExcelServicesDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        /// <summary>
        /// The cast back is valid because the non-generic overload returns the very builder it was
        /// given.
        /// </summary>
        public static DbContextOptionsBuilder<TContext> UseExcelServices<TContext>(
            [NotNull] this DbContextOptionsBuilder<TContext> optionsBuilder,
            [NotNull] string connectionString,
            [CanBeNull] Action<ExcelServicesDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseExcelServices((DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

        public static DbContextOptionsBuilder UseExcelServices(
            [NotNull] this DbContextOptionsBuilder optionsBuilder,
            [NotNull] DbConnection connection,
            [CanBeNull] Action<ExcelServicesDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Same steps as the connection-string overload, except that the extension holds the
            // connection object itself instead of a string.
            var extension = (optionsBuilder.Options.FindExtension<ExcelServicesOptionsExtension>()
                            ?? new ExcelServicesOptionsExtension())
                .WithConnection(connection);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            optionsAction?.Invoke(new ExcelServicesDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseExcelServices<TContext>(
            [NotNull] this DbContextOptionsBuilder<TContext> optionsBuilder,
            [NotNull] DbConnection connection,
            [CanBeNull] Action<ExcelServicesDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseExcelServices((DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);
        
        /// <summary>
        /// TryWithExplicit sets Throw for AmbientTransactionWarning only when no explicit behavior
        /// has yet been set for that event. A caller who configured that event earlier, for example
        /// to Ignore, keeps that choice.
        /// </summary>
        private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
        {
            var coreOptionsExtension
                = optionsBuilder.Options.FindExtension<CoreOptionsExtension>()
                  ?? new CoreOptionsExtension();

            coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
                coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                    RelationalEventId.AmbientTransactionWarning, WarningBehavior.Throw));

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
        }
    }
}
