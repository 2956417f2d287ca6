using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure.Internal
{
    /// <summary>
    /// Allows Dynamics365-specific configuration to be performed on <see cref="DbContextOptions" />.
    /// </summary>
    public class Dynamics365DbContextOptionsBuilder :
        RelationalDbContextOptionsBuilder<Dynamics365DbContextOptionsBuilder, Dynamics365OptionsExtension>
    {
        /// <summary>
        /// Creates a new instance of this builder.
        /// </summary>
        /// <param name="optionsBuilder"> The options builder. </param>
        public Dynamics365DbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }
        
        /// <summary>
        /// Configures Enhanced SQL syntax support.
        /// </summary>
        /// <param name="enhancedSql"> Enhanved SQL support enabled or not </param>
        /// <returns>
        /// The same builder instance so that multiple calls can be chained.
        /// </returns>
        public virtual Dynamics365DbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
