/*
 * Abstract scaffolding logger base whose parameterless constructor chains to the logger
 * constructor with null, so subclasses can be created without a diagnostics logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Annotations
{
    public abstract class ScaffoldingLoggerHost : ScaffoldingLoggerBase
    {
        public ScaffoldingLoggerHost()
            : this(null)
        {
        }

        public ScaffoldingLoggerHost(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
            : base(logger)
        {
        }
    }
}
