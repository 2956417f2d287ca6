using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.ExcelServices
{
    /// <summary>
    /// Singleton options for the provider, shared across contexts.
    /// </summary>
    public interface IExcelServicesOptions : ISingletonOptions
    {
        /// <summary>
        /// Gets a value indicating whether the database supports EnhancedSql.
        /// </summary>
        Boolean SupportEnhancedSql { get; }
    }
}
