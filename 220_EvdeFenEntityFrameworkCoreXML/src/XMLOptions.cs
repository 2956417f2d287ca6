/*
 * Singleton snapshot of the enhanced-SQL flag. Initialize copies the flag from the first context's
 * options, treating an absent extension or an unset flag as true. Validate throws when a later
 * context's options resolve to a different value.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal;


namespace EvdeFen.EntityFrameworkCore.XML
{
    public class XMLOptions : IXMLOptions, ISingletonOptions
    {

        public bool SupportEnhancedSql { get; private set; }

        public void Initialize(IDbContextOptions options)
        {
            var SupportEnhancedSqlOption = options.FindExtension<XMLOptionsExtension>()
                ?? new XMLOptionsExtension();

            SupportEnhancedSql = SupportEnhancedSqlOption.SupportEnhancedSql ?? true;
        }

        public void Validate(IDbContextOptions options)
        {
            var SupportEnhancedSqlOption = options.FindExtension<XMLOptionsExtension>()
                ?? new XMLOptionsExtension();

            // Example: initialized from an unset flag, so true; a later context using
            // UseEnhancedSql(false) resolves to false, which differs, so this throws.
            if (SupportEnhancedSql != (SupportEnhancedSqlOption.SupportEnhancedSql ?? true))
                throw new System.InvalidOperationException("Singleton XMLOptions has been modified");
        }
    }
}
