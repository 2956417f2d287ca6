using EvdeFen.EntityFrameworkCore.GoogleAnalytics;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal;
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

namespace Microsoft.EntityFrameworkCore
{
    /// <summary>
    /// The <see cref="DbContextOptions" /> extension methods for CData Entity Framework Core Provider for GoogleAnalytics.
    /// </summary>
    public static class GoogleAnalyticsDbContextOptionsExtensions
    {
        /// <summary>
        /// Configures the context to connect to a CData GoogleAnalytics database.
        /// </summary>
        /// <param name="optionsBuilder">The builder being used to configure the context.</param>
        /// <param name="connectionString"><see cref="GoogleAnalyticsConnection"/> connect string.</param>
        /// <param name="optionsAction">An optional action to allow additional CData-specific configuration.</param>
        /// <returns>The options builder so that further configuration can be chained.</returns>
        public static DbContextOptionsBuilder UseGoogleAnalytics(
            this DbContextOptionsBuilder optionsBuilder,
            string connectionString,
            Action<GoogleAnalyticsDbContextOptionsBuilder> optionsAction = null)
        {
            // Both null checks run before any extension is touched, so a failed call leaves the
            // builder's options exactly as they were.
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }
            // An empty connection string is rejected the same way as null, with
            // ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // Reusing an existing extension keeps options set by an earlier call, such as enhanced
            // SQL, and only replaces the connection string.
            var extension = (optionsBuilder.Options.FindExtension<GoogleAnalyticsOptionsExtension>()
                             ?? new GoogleAnalyticsOptionsExtension())
                .WithConnectionString(connectionString);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            // Warnings are configured after the provider extension is registered and before the
            // caller's action runs, so that action sees both already in place.
            ConfigureWarnings(optionsBuilder);

            // The callback gets a wrapper over the same builder, so whatever it sets lands in
            // these options and not in a copy.
            optionsAction?.Invoke(new GoogleAnalyticsDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }
        /// <summary>
        /// Configures the context to connect to a CData GoogleAnalytics database.
        /// </summary>
        /// <typeparam name="TContext">The type of context to be configured.</typeparam>
        /// <param name="optionsBuilder">The builder being used to configure the context.</param>
        /// <param name="connectionString"><see cref="GoogleAnalyticsConnection"/> connect string.</param>
        /// <param name="optionsAction">An optional action to allow additional CData-specific configuration.</param>
        /// <returns>The options builder so that further configuration can be chained.</returns>
        public static DbContextOptionsBuilder<TContext> UseGoogleAnalytics<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            string connectionString,
            Action<GoogleAnalyticsDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseGoogleAnalytics(
                (DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

        /// <summary>
        /// Configures the context to connect to a CData GoogleAnalytics database.
        /// </summary>
        /// <param name="optionsBuilder">The builder being used to configure the context.</param>
        /// <param name="connection">An existing connection to be used.</param>
        /// <param name="optionsAction">An optional action to allow additional CData-specific configuration.</param>
        /// <returns>The options builder so that further configuration can be chained.</returns>
        public static DbContextOptionsBuilder UseGoogleAnalytics(
            this DbContextOptionsBuilder optionsBuilder,
            DbConnection connection,
            Action<GoogleAnalyticsDbContextOptionsBuilder> optionsAction = null)
        {
            // Same guards as the connection-string overload; a null connection fails here instead
            // of when the context first opens it.
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // WithConnection leaves the connection string untouched. The caller still owns the
            // passed connection and its lifetime.
            var extension = (optionsBuilder.Options.FindExtension<GoogleAnalyticsOptionsExtension>()
                             ?? new GoogleAnalyticsOptionsExtension())
                .WithConnection(connection);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            optionsAction?.Invoke(new GoogleAnalyticsDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }
        /// <summary>
        /// Configures the context to connect to a CData GoogleAnalytics database.
        /// </summary>
        /// <typeparam name="TContext">The type of context to be configured.</typeparam>
        /// <param name="optionsBuilder">The builder being used to configure the context.</param>
        /// <param name="connection">An existing connection to be used.</param>
        /// <param name="optionsAction">An optional action to allow additional CData-specific configuration.</param>
        /// <returns>The options builder so that further configuration can be chained.</returns>
        public static DbContextOptionsBuilder<TContext> UseGoogleAnalytics<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            DbConnection connection,
            Action<GoogleAnalyticsDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseGoogleAnalytics(
                (DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);

        /// <summary>
        /// Makes an ambient transaction an error instead of a logged warning. Any other warning
        /// settings already on the builder are kept.
        /// </summary>
        private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
        {
            var coreOptionsExtension
                = optionsBuilder.Options.FindExtension<CoreOptionsExtension>()
                  ?? new CoreOptionsExtension();

            // TryWithExplicit only applies Throw when the event has no explicit behaviour yet, so
            // a caller who configured it earlier is not overridden.
            coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
                coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                    RelationalEventId.AmbientTransactionWarning, WarningBehavior.Throw));

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
        }
    }
}
