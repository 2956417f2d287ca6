using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Annotations
{
  /// <summary>
  /// Base class for scaffolding services that log through the scaffolding logger.
  /// </summary>
  public abstract class ScaffoldingServiceBase : RelationalDatabaseModelFactory
  {
    /// <summary>
    /// The constructor for a service without a logger.
    /// </summary>
    public ScaffoldingServiceBase()
      : this((IDiagnosticsLogger<DbLoggerCategory.Scaffolding>)null)
    {
    }

    /// <summary>
    /// The constructor for a service with the given logger.
    /// </summary>
    public ScaffoldingServiceBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
      : base(logger)
    {
    }
  }
}
