/*
 * Gives the optionsAction callback of UseAPI a typed builder; UseEnhancedSql replaces the
 * registered APIOptionsExtension with a clone that carries the enhanced SQL flag, which APIOptions
 * later reads.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal
{
    public class APIDbContextOptionsBuilder
        : RelationalDbContextOptionsBuilder<APIDbContextOptionsBuilder, APIOptionsExtension>
    {
        public APIDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }

        public virtual APIDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
