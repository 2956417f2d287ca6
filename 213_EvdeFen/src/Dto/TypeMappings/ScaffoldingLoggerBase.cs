/*
 * Abstract scaffolding-side base over DiagnosticsLoggerBase that holds an optional scaffolding
 * diagnostics logger; it adds no members of its own and only routes construction to the base.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Dto.TypeMappings
{
    public abstract class ScaffoldingLoggerBase : DiagnosticsLoggerBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ScaffoldingLoggerBase" /> class.
        /// </summary>
        public ScaffoldingLoggerBase()
            : this(null)
        {
        }

        /// <summary>
        /// Both constructors end here: the parameterless one passes null, so the logger may be
        /// absent and is handed to DiagnosticsLoggerBase unchanged.
        /// </summary>
        public ScaffoldingLoggerBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding>? logger)
            : base(logger)
        {
        }
    }
}
