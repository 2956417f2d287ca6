using EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.Square;

namespace Microsoft.EntityFrameworkCore
{
    /// <summary>
    /// Extension methods that simplify the use of the Square database context options.
    /// </summary>
    public static class SquareDbContextOptionsExtensions
    {
        /// <summary>
        /// Configures the given <see cref="DbContextOptionsBuilder"/> to use a Square database.
        /// </summary>
        /// <param name="optionsBuilder">The options builder on which the option is configured.</param>
        /// <param name="connectionString">The connection string for the database.</param>
        /// <param name="optionsAction">An optional action to set additional, extension-specific options.</param>
        /// <returns>The options builder instance, for fluent configuration.</returns>
        public static DbContextOptionsBuilder UseSquare(
            this DbContextOptionsBuilder optionsBuilder,
            string connectionString,
            Action<SquareDbContextOptionsBuilder>? optionsAction = null)
        {
            // A null builder is rejected before any extension lookup, which would otherwise fail
            // with a less clear error.
            if (optionsBuilder is null)
                throw new ArgumentNullException(nameof(optionsBuilder));
            // An empty string is treated like null, so both are reported as a missing connection
            // string.
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException(nameof(connectionString));

            // An existing Square extension is reused so options set earlier, such as enhanced SQL,
            // carry over; the connection string is added to a copy rather than the original.
            var extension = (optionsBuilder.Options.FindExtension<SquareOptionsExtension>() ?? new SquareOptionsExtension()).WithConnectionString(connectionString);

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            // Warnings are configured on every call, so each way of setting up the provider ends
            // up with the same warning behaviour.
            ConfigureWarnings(optionsBuilder);

            // The callback runs after the extension has been registered, so its changes build on
            // the registered extension instead of being replaced by it.
            optionsAction?.Invoke(new SquareDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        /// <summary>
        /// Configures the given <see cref="DbContextOptionsBuilder"/> to use a Square database.
        /// </summary>
        /// <param name="optionsBuilder">The options builder on which the option is configured.</param>
        /// <param name="connectionString">The connection string for the database.</param>
        /// <param name="optionsAction">An optional action to set additional, extension-specific options.</param>
        /// <typeparam name="TContext">The <see cref="DbContext"/> type to be configured.</typeparam>
        /// <returns>The options builder instance, for fluent configuration.</returns>
        public static DbContextOptionsBuilder<TContext> UseSquare<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            string connectionString,
            Action<SquareDbContextOptionsBuilder>? optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseSquare(optionsBuilder, connectionString, optionsAction);

        /// <summary>
        /// <para>
        /// Configures the given <see cref="DbContextOptionsBuilder" /> to use a Square database.
        /// </para>
        /// <para>
        /// This method is coded for use through Entity Framework migrations. Use the connection string based overload for configuring a context.
        /// </para>
        /// </summary>
        /// <param name="optionsBuilder">The options builder on which the option is configured.</param>
        /// <param name="connection">An existing connection.</param>
        /// <param name="optionsAction">An optional action to set additional, extension-specific options.</param>
        /// <returns>The options builder instance, for fluent configuration.</returns>
        public static DbContextOptionsBuilder UseSquare(
            this DbContextOptionsBuilder optionsBuilder,
            DbConnection connection,
            Action<SquareDbContextOptionsBuilder>? optionsAction = null)
        {
            if (optionsBuilder is null)
                throw new ArgumentNullException(nameof(optionsBuilder));
            if (connection is null)
                throw new ArgumentNullException(nameof(connection));

            // As with the connection string overload, an existing extension is reused so options
            // set earlier survive; only the connection is replaced.
            var extension = (optionsBuilder.Options.FindExtension<SquareOptionsExtension>() ?? new SquareOptionsExtension()).WithConnection(connection);

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            // Warnings are configured the same way as in the connection string overload.
            ConfigureWarnings(optionsBuilder);

            optionsAction?.Invoke(new SquareDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        /// <summary>
        /// <para>
        /// Configures the given <see cref="DbContextOptionsBuilder" /> to use a Square database.
        /// </para>
        /// <para>
        /// This method is coded for use through Entity Framework migrations. Use the connection string based overload for configuring a context.
        /// </para>
        /// </summary>
        /// <param name="optionsBuilder">The options builder on which the option is configured.</param>
        /// <param name="connection">An existing connection.</param>
        /// <param name="optionsAction">An optional action to set additional, extension-specific options.</param>
        /// <typeparam name="TContext">The <see cref="DbContext"/> type to be configured.</typeparam>
        /// <returns>The options builder instance, for fluent configuration.</returns>
        public static DbContextOptionsBuilder<TContext> UseSquare<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            DbConnection connection,
            Action<SquareDbContextOptionsBuilder>? optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseSquare(optionsBuilder, connection, optionsAction);

        /// <summary>
        /// The ambient transaction warning is set to Ignore through TryWithExplicit, so a behaviour
        /// the caller has already set for that event is kept and not overridden.
        /// </summary>
        private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
        {
            // When no core extension is registered yet, a new one is created so the warning
            // setting still has a place to be stored.
            var coreOptionsExtension = optionsBuilder.Options.FindExtension<CoreOptionsExtension>()
                ?? new CoreOptionsExtension();

            coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
                coreOptionsExtension.WarningsConfiguration.TryWithExplicit(RelationalEventId.AmbientTransactionWarning, WarningBehavior.Ignore));

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
        }
    }
}
