using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
	/// <summary>
	/// Class containing event definitions for EntityFramework logging.
	/// </summary>
	public class CDataLoggingDefinitions: LoggingDefinitionsBase
	{
    /// <summary>
    /// Construtor for the logging definitions.
    /// </summary>.
    public CDataLoggingDefinitions()
    {
    }
  }
}
