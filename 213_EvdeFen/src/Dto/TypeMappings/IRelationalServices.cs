/*
 * Declares a contract exposing the command-category diagnostics logger and the relational type
 * mapping source.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace Dto.TypeMappings
{
    internal interface IRelationalServices
    {
        IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger { get; }

        /// <summary>
        /// Type mapper instance
        /// </summary>
        IRelationalTypeMappingSource TypeMapper { get; }
    }
}
