using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal
{
    /// <summary>
    /// Adds options specific to Square on top of the standard relational options.
    /// </summary>
    public class SquareDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<SquareDbContextOptionsBuilder, SquareOptionsExtension>
    {
        public SquareDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }

        /// <summary>
        ///   Use enhanced SQL syntax (Where, Group By, Order By, Paging.).
        /// </summary>
        /// <param name="enhancedSql"> A bool value that controls enhanced sql where supported. </param>
        /// <returns>The option builder instance, for fluent configuration.</returns>
        public virtual SquareDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
