using System;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;

namespace Microsoft.EntityFrameworkCore;

/// <summary>
/// Extension class with methods for configuring the <see cref="DbContext"/>
/// to use Microsoft Project.
/// </summary>
public static class MicrosoftProjectDbContextOptionsExtensions
{
    /// <summary>
    /// Configures the context to connect to a Microsoft Project connection string.
    /// </summary>
    /// <param name="optionsBuilder">The builder being used to configure the context.</param>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="optionsAction">An optional action to allow additional
    ///   CData-specific configuration.</param>
    /// <returns>The options builder so that further configuration can be chained.</returns>
    public static DbContextOptionsBuilder UseMicrosoftProject(this DbContextOptionsBuilder optionsBuilder, string connectionString, Action<MicrosoftProjectDbContextOptionsBuilder>? optionsAction = null)
    {
        // Both arguments are checked before anything is registered, so a bad call leaves the
        // builder's options untouched.
        if (optionsBuilder == null)
            throw new ArgumentNullException("optionsBuilder");

        // An empty connection string is rejected the same as null, with ArgumentNullException in
        // both cases.
        if (string.IsNullOrEmpty(connectionString))
            throw new ArgumentNullException("connectionString");

        // Reusing an existing extension keeps flags such as enhanced SQL set by an earlier call;
        // only the connection string is replaced on the copy.
        var extension = (optionsBuilder.Options.FindExtension<MicrosoftProjectOptionsExtension>()
                         ?? new MicrosoftProjectOptionsExtension()).WithConnectionString(connectionString);
        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

        // Runs on every call so the ambient transaction rule applies whichever overload configured
        // the provider.
        ConfigureWarnings(optionsBuilder);

        // The custom builder is invoked after the extension is registered, because its option
        // changes look up and replace that same extension.
        optionsAction?.Invoke(new MicrosoftProjectDbContextOptionsBuilder(optionsBuilder));

        return optionsBuilder;
    }

    /// <summary>
    /// Configures the context to connect to a Microsoft Project connection string.
    /// </summary>
    /// <typeparam name="TContext">The type of context to be configured.</typeparam>
    /// <param name="optionsBuilder">The builder being used to configure the context.</param>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="optionsAction">An optional action to allow additional
    ///   CData-specific configuration.</param>
    /// <returns>The options builder so that further configuration can be chained.</returns>
    public static DbContextOptionsBuilder<TContext> UseMicrosoftProject<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString, Action<MicrosoftProjectDbContextOptionsBuilder>? optionsAction = null)
        where TContext : DbContext
        => (DbContextOptionsBuilder<TContext>)UseMicrosoftProject((DbContextOptionsBuilder)optionsBuilder, connectionString, optionsAction);

    /// <summary>
    /// Configures the options to use Microsoft Project.
    /// </summary>
    /// <param name="optionsBuilder">The builder being used to configure the options.</param>
    /// <param name="connection">The connection to use.</param>
    /// <param name="optionsAction">An optional action to allow additional
    ///   CData-specific configuration.</param>
    /// <returns>The options builder so that further configuration can be chained.</returns>
    public static DbContextOptionsBuilder UseMicrosoftProject(this DbContextOptionsBuilder optionsBuilder, DbConnection connection, Action<MicrosoftProjectDbContextOptionsBuilder>? optionsAction = null)
    {
        if (optionsBuilder == null)
            throw new ArgumentNullException("optionsBuilder");

        if (connection == null)
            throw new ArgumentNullException("connection");

        // Same reuse rule as the string overload; WithConnection returns a copy, so the new
        // instance must be added back for the change to take effect.
        var extension = (optionsBuilder.Options.FindExtension<MicrosoftProjectOptionsExtension>()
                         ?? new MicrosoftProjectOptionsExtension()).WithConnection(connection);
        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);

        ConfigureWarnings(optionsBuilder);

        optionsAction?.Invoke(new MicrosoftProjectDbContextOptionsBuilder(optionsBuilder));

        return optionsBuilder;
    }

    /// <summary>
    /// Configures the context to connect to a Microsoft Project connection string.
    /// </summary>
    /// <typeparam name="TContext">The type of context to be configured.</typeparam>
    /// <param name="optionsBuilder">The builder being used to configure the context.</param>
    /// <param name="connection">The connection to use.</param>
    /// <param name="optionsAction">An optional action to allow additional
    ///   CData-specific configuration.</param>
    /// <returns>The options builder so that further configuration can be chained.</returns>
    public static DbContextOptionsBuilder<TContext> UseMicrosoftProject<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, DbConnection connection, Action<MicrosoftProjectDbContextOptionsBuilder>? optionsAction = null)
        where TContext : DbContext
        => (DbContextOptionsBuilder<TContext>)UseMicrosoftProject((DbContextOptionsBuilder)optionsBuilder, connection, optionsAction);

    /// <summary>
    /// Makes EF Core throw rather than log when an ambient System.Transactions scope is active, so
    /// work cannot silently run outside that scope.
    /// </summary>
    private static void ConfigureWarnings(DbContextOptionsBuilder optionsBuilder)
    {
        // A new core extension is made only when none exists yet; otherwise the existing warning
        // settings are kept and extended.
        var coreOptionsExtension
            = optionsBuilder.Options.FindExtension<Infrastructure.CoreOptionsExtension>()
              ?? new Infrastructure.CoreOptionsExtension();

        // TryWithExplicit leaves the event alone if the user already set an explicit behaviour for
        // it, so a user choice is never overridden.
        coreOptionsExtension = coreOptionsExtension.WithWarningsConfiguration(
            coreOptionsExtension.WarningsConfiguration.TryWithExplicit(
                RelationalEventId.AmbientTransactionWarning, WarningBehavior.Throw));

        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(coreOptionsExtension);
    }
}
