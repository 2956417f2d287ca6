/*
 * Supplies the provider-specific builder handed to the UseExcelServices options action, storing
 * its settings on the options extension.
 */
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal
{
    public class ExcelServicesDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<ExcelServicesDbContextOptionsBuilder, ExcelServicesOptionsExtension>
    {
        public ExcelServicesDbContextOptionsBuilder([NotNull] DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }

        /// <summary>
        /// WithOption clones the current extension with the flag set and re-registers the clone on
        /// the options builder.
        /// </summary>
        public virtual ExcelServicesDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
