/*
 * Extension methods that register the XML provider on a DbContextOptionsBuilder, from either a
 * connection string or an existing DbConnection. Each overload finds or creates the
 * XMLOptionsExtension, stores the connection on a clone of it and writes the clone back. It then
 * makes ambient transactions throw, and only after that runs the caller's callback, so the
 * callback's settings land on the extension already registered. The generic overloads cast,
 * delegate to the non-generic ones and return the same builder.
 */
using System;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
    public static class XMLDbContextOptionsExtensions
    {


        public static DbContextOptionsBuilder UseXML(
            this DbContextOptionsBuilder optionsBuilder,
            string connectionString,
            Action<XMLDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }

            // An empty string is rejected as well, still with ArgumentNullException.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // Reusing an existing extension keeps settings from earlier calls, such as the
            // enhanced-SQL flag, when UseXML is called again.
            RelationalOptionsExtension extension
               = optionsBuilder.Options.FindExtension<XMLOptionsExtension>()
               ?? new XMLOptionsExtension();

            // WithConnectionString returns a clone, so the result takes effect only once
            // AddOrUpdateExtension writes it back.
            extension = (XMLOptionsExtension)extension.WithConnectionString(connectionString);

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            // Runs last, so UseEnhancedSql edits the extension that already carries the
            // connection.
            optionsAction?.Invoke(new XMLDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;
        }

        /// <summary>
        /// The cast back is valid because the non-generic overload returns the builder it was
        /// given.
        /// </summary>
        public static DbContextOptionsBuilder<TContext > UseXML<TContext>(
           this DbContextOptionsBuilder<TContext> optionsBuilder,
           string connectionString,
           Action<XMLDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseXML(
                (DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

        public static DbContextOptionsBuilder UseXML(
           this DbContextOptionsBuilder optionsBuilder,
           DbConnection connection,
           Action<XMLDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
            {
                throw new ArgumentNullException(nameof(optionsBuilder));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Same flow as the string overload, with the caller's connection in place of a
            // connection string.
            RelationalOptionsExtension extension
                = optionsBuilder.Options.FindExtension<XMLOptionsExtension>()
                ?? new XMLOptionsExtension();

            extension = (XMLOptionsExtension)extension.WithConnection(connection);

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

            ConfigureWarnings(optionsBuilder);

            optionsAction?.Invoke(new XMLDbContextOptionsBuilder(optionsBuilder));

            return optionsBuilder;

        }

        public static DbContextOptionsBuilder<TContext> UseXML<TContext>(
           this DbContextOptionsBuilder<TContext> optionsBuilder,
           DbConnection connection,
           Action<XMLDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseXML(
                (DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);

        private static void ConfigureWarnings(
            DbContextOptionsBuilder optionsBuilder)
        {
            var coreOptionsExtension
                = optionsBuilder.Options.FindExtension<Microsoft.EntityFrameworkCore.Infrastructure.CoreOptionsExtension>()
                   ?? new Microsoft.EntityFrameworkCore.Infrastructure.CoreOptionsExtension();

            // TryWithExplicit sets Throw only when no explicit behavior for
            // AmbientTransactionWarning was configured before, so a caller's own setting wins.
            coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
                coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                    Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.AmbientTransactionWarning, Microsoft.EntityFrameworkCore.Diagnostics.WarningBehavior.Throw));

            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
        }
    }
}
