/*
 * Abstract logger base for scaffolding diagnostics; its parameterless constructor passes a null
 * logger to the base.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

public abstract class ScaffoldingLoggerBase : DiagnosticsLoggerBase
{
    public ScaffoldingLoggerBase() : this(null)
    {
    }

    public ScaffoldingLoggerBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger)
    {
    }
}
