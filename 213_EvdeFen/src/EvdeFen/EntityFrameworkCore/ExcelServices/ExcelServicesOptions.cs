/*
 * Holds the enhanced-SQL flag as a singleton for the internal service provider. EF Core calls
 * Initialize with the first context's options to capture the flag. It then calls Validate with
 * each later options set to check that the flag still matches. A missing extension and an unset
 * flag both count as true.
 */
using System;
using EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.ExcelServices
{
    public class ExcelServicesOptions : IExcelServicesOptions, ISingletonOptions
    {
        public bool SupportEnhancedSql { get; private set; }

        public void Initialize(IDbContextOptions options)
        {
            var extension = options.FindExtension<ExcelServicesOptionsExtension>()
                            ?? new ExcelServicesOptionsExtension();

            SupportEnhancedSql = extension.SupportEnhancedSql ?? true;
        }

        public void Validate(IDbContextOptions options)
        {
            var extension = options.FindExtension<ExcelServicesOptionsExtension>()
                            ?? new ExcelServicesOptionsExtension();

            if (SupportEnhancedSql != (extension.SupportEnhancedSql ?? true))
            {
                throw new InvalidOperationException("Singleton ExcelServicesOptions has been modified");
            }
        }
    }
}
