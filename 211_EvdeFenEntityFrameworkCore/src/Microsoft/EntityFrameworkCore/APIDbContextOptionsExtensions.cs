/*
 * Provides the UseAPI entry points that configure a DbContextOptionsBuilder for this provider,
 * given either a connection string or an existing DbConnection. Each overload validates its
 * arguments, stores the connection in an APIOptionsExtension, makes ambient transactions throw,
 * and then runs the caller's callback on an APIDbContextOptionsBuilder. The generic overloads
 * forward to the non-generic ones and cast the same builder back, so that calls can still be
 * chained.
 */
using EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using System.Data.Common;


namespace Microsoft.EntityFrameworkCore
{
    public static class APIDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseAPI(
            this DbContextOptionsBuilder optionsBuilder, 
            string connectionString, 
            Action<APIDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }
            // An empty string is rejected too, with the same ArgumentNullException that null gets.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // Reuses any extension already added, which keeps settings such as the enhanced SQL
            // flag, and replaces it with a clone that carries the new connection string.
            var extension = (APIOptionsExtension)(optionsBuilder.Options.FindExtension<APIOptionsExtension>() ?? new APIOptionsExtension()).WithConnectionString(connectionString);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            // Runs on every UseAPI call; the warning behavior is applied only if the caller has
            // not already set that event explicitly.
            ConfigureWarnings(optionsBuilder);

            // Called after the extension is stored, so the callback's changes are applied to the
            // clone that already holds the connection string.
            optionsAction?.Invoke(new APIDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseAPI<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder, 
            string connectionString, 
            Action<APIDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseAPI((DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

        public static DbContextOptionsBuilder UseAPI(
            this DbContextOptionsBuilder optionsBuilder, 
            DbConnection connection, 
            Action<APIDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Follows the same flow as the string overload, except that the extension keeps the
            // given connection object instead of a connection string.
            var extension = (APIOptionsExtension)(optionsBuilder.Options.FindExtension<APIOptionsExtension>() ?? new APIOptionsExtension()).WithConnection(connection);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            optionsAction?.Invoke(new APIDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseAPI<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder, 
            DbConnection connection, 
            Action<APIDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseAPI((DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);

        private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
        {
            // Starts from the existing core extension so that core settings configured earlier are
            // kept.
            var coreOptionsExtension
                = optionsBuilder.Options.FindExtension<CoreOptionsExtension>()
                    ?? new CoreOptionsExtension();

            // TryWithExplicit leaves the event unchanged if it already has an explicit behavior,
            // so a warning setting the caller made wins over Throw.
            coreOptionsExtension
                = coreOptionsExtension.WithWarningsConfiguration(
                    coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                        RelationalEventId.AmbientTransactionWarning,
                        WarningBehavior.Throw));

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
        }
    }
}
