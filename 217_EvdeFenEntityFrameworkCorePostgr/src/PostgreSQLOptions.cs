/*
 * Exposes the enhanced-SQL flag as singleton options. Initialize fixes the value from a context's
 * options, and Validate later checks that another set of options agrees with that fixed value.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.PostgreSQL
{
    public interface IPostgreSQLOptions : ISingletonOptions
    {
        bool SupportEnhancedSql { get; }
    }

    public class PostgreSQLOptions : IPostgreSQLOptions
    {
        public bool SupportEnhancedSql { get; private set; }

        public void Initialize(IDbContextOptions options)
        {
            var ext = options.FindExtension<Infrastructure.Internal.PostgreSQLOptionsExtension>() ??
                      new Infrastructure.Internal.PostgreSQLOptionsExtension();

            // A missing extension and an unset flag both give true.
            SupportEnhancedSql = ext.SupportEnhancedSql ?? true;
        }

        public void Validate(IDbContextOptions options)
        {
            var ext = options.FindExtension<Infrastructure.Internal.PostgreSQLOptionsExtension>() ??
                      new Infrastructure.Internal.PostgreSQLOptionsExtension();

            // Example: the singleton is initialized with the flag unset (so true), then validated
            // against options that set it to false; the values differ and this throws.
            if (SupportEnhancedSql != (ext.SupportEnhancedSql ?? true))
            {
                throw new InvalidOperationException("Singleton PostgreSQLOptions has been modified");
            }
        }
    }
}
