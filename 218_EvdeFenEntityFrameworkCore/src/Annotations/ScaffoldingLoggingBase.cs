/*
 * Abstract scaffolding logger base; the parameterless constructor passes a null diagnostics logger
 * to the second constructor, which forwards it to ScaffoldingLoggerBase.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Annotations {
  public abstract class ScaffoldingLoggingBase : ScaffoldingLoggerBase {
    public ScaffoldingLoggingBase() : this(null) { }

    public ScaffoldingLoggingBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger) { }
  }
}
