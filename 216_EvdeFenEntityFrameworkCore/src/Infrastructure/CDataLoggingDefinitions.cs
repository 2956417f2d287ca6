/*
 * Logging definitions type that adds nothing to the base definitions.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataLoggingDefinitions : LoggingDefinitionsBase
    {

    }

}
