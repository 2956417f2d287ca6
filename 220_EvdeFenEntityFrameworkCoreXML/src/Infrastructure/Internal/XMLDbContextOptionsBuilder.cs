/*
 * Typed builder passed to UseXML's options callback; its one XML-specific setting records the
 * enhanced-SQL flag on the provider's options extension.
 */
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal
{
    public class XMLDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<XMLDbContextOptionsBuilder, XMLOptionsExtension>
    {
        public XMLDbContextOptionsBuilder(Microsoft.EntityFrameworkCore.DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }

        /// <summary>
        /// Calling with no argument stores true; WithOption writes the changed copy of the
        /// extension back to the options builder.
        /// </summary>
        public virtual XMLDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
