/*
 * Extension methods that configure a DbContext options builder to use the SendGrid relational
 * provider, either from a connection string or from an existing DbConnection. Each non-generic
 * overload follows the same steps: it checks its arguments, then stores a SendGridOptionsExtension
 * that carries the connection. It then makes ambient transactions an error through
 * ConfigureWarnings. Last, it hands a SendGridDbContextOptionsBuilder to the caller's callback so
 * that provider-specific settings are applied after the connection is set. The generic overloads
 * forward to the non-generic ones and cast the same builder back to its typed form.
 */
using System;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.EntityFrameworkCore
{
    public static class SendGridDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSendGrid(
            this DbContextOptionsBuilder optionsBuilder,
            string connectionString,
            Action<SendGridDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
                throw new ArgumentNullException(nameof (optionsBuilder));
            // A null or empty string is rejected here with ArgumentNullException, so a blank
            // connection string fails before any extension is stored.
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException(nameof (connectionString));
            // An extension already on the builder is reused, so settings such as
            // SupportEnhancedSql survive a second UseSendGrid call. WithConnectionString returns a
            // modified copy, and that copy is written back on the next line.
            var option = (optionsBuilder.Options.FindExtension<SendGridOptionsExtension>() ?? new SendGridOptionsExtension()).WithConnectionString(connectionString);
            ((IDbContextOptionsBuilderInfrastructure) optionsBuilder).AddOrUpdateExtension<RelationalOptionsExtension>((RelationalOptionsExtension) option);
            // Runs before the callback, so the warning policy is in place whatever the callback
            // changes.
            ConfigureWarnings(optionsBuilder);
            optionsAction?.Invoke(new SendGridDbContextOptionsBuilder(optionsBuilder));
            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseSendGrid<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            string connectionString,
            Action<SendGridDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
        {
            // The cast cannot fail, because the non-generic overload returns the same builder
            // instance it was given.
            return (DbContextOptionsBuilder<TContext>) UseSendGrid(
                (DbContextOptionsBuilder) optionsBuilder, 
                connectionString,
                optionsAction);
        }
         
        public static DbContextOptionsBuilder UseSendGrid(
            this DbContextOptionsBuilder optionsBuilder,
            DbConnection connection,
            Action<SendGridDbContextOptionsBuilder> optionsAction = null)
        {
            if (optionsBuilder == null)
                throw new ArgumentNullException(nameof (optionsBuilder));
            if (connection == null)
                throw new ArgumentNullException(nameof (connection));
            // Same reuse-or-create step as the string overload, but it stores the caller's
            // DbConnection instance instead of a string.
            var option = (optionsBuilder.Options.FindExtension<SendGridOptionsExtension>() ?? new SendGridOptionsExtension()).WithConnection(connection);
            ((IDbContextOptionsBuilderInfrastructure) optionsBuilder).AddOrUpdateExtension<RelationalOptionsExtension>((RelationalOptionsExtension) option);
            ConfigureWarnings(optionsBuilder);
            optionsAction?.Invoke(new SendGridDbContextOptionsBuilder(optionsBuilder));
            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseSendGrid<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            DbConnection connection,
            Action<SendGridDbContextOptionsBuilder> optionsAction = null)
            where TContext : DbContext
        {
            return (DbContextOptionsBuilder<TContext>) UseSendGrid(
                (DbContextOptionsBuilder) optionsBuilder,
                connection,
                optionsAction);
        }
        
        private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
        {
            var coreOptionsExtension = optionsBuilder.Options.FindExtension<CoreOptionsExtension>() ?? new CoreOptionsExtension();
            // TryWithExplicit only sets Throw when no explicit behaviour is already configured for
            // AmbientTransactionWarning, so a caller's own setting for that event is kept.
            coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
                    coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                        RelationalEventId.AmbientTransactionWarning, WarningBehavior.Throw));
            ((IDbContextOptionsBuilderInfrastructure) optionsBuilder).AddOrUpdateExtension<CoreOptionsExtension>(coreOptionsExtension);
        }
    }
}
