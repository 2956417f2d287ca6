/*
 * Holds the enhanced SQL flag as singleton options. Initialize copies the flag from the context's
 * Dynamics365 options extension. Validate runs for later option sets that share the singleton and
 * throws if their setting differs.
 */
using System;
using EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Dynamics365
{
    public class Dynamics365Options : IDynamics365Options
    {
        /// <inheritdoc />
        public bool SupportEnhancedSql { get; private set; }

        /// <inheritdoc />
        public void Initialize(IDbContextOptions options)
        {
            var relationalOptions = options.FindExtension<Dynamics365OptionsExtension>() ?? new Dynamics365OptionsExtension();
            // A missing extension and an unset flag both yield true, so enhanced SQL is on by
            // default.
            SupportEnhancedSql = relationalOptions.SupportEnhancedSql ?? true;
        }

        /// <inheritdoc />
        public void Validate(IDbContextOptions options)
        {
            var relationalOptions = options.FindExtension<Dynamics365OptionsExtension>() ?? new Dynamics365OptionsExtension();
            // Uses the same true default as Initialize, so a context that never sets the flag
            // matches one that sets it to true.
            if (SupportEnhancedSql != (relationalOptions.SupportEnhancedSql ?? true))
                throw new InvalidOperationException($"Singleton {nameof(Dynamics365Options)} has been modified");
        }

    }
}
