/*
 * Provides the fluent builder that callers use to set PostgreSQL provider options, stored on the
 * PostgreSQLOptionsExtension held by the wrapped DbContextOptionsBuilder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;
namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal
{
    public class PostgreSQLDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<PostgreSQLDbContextOptionsBuilder, PostgreSQLOptionsExtension>
    {
        public PostgreSQLDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder) : base(optionsBuilder)
        {
        }

        /// <summary>
        /// WithOption swaps in the copy produced by WithSupportEnhancedSql. Calling this with no
        /// argument turns the flag on, and if it is called more than once the last value wins.
        /// </summary>
        public virtual PostgreSQLDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
