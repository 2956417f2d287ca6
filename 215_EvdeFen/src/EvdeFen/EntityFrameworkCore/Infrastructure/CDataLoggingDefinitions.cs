/*
 * Logging definitions type whose empty constructor adds nothing to LoggingDefinitionsBase.
 */
using Annotations;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataLoggingDefinitions : LoggingDefinitionsBase
    {
        public CDataLoggingDefinitions() { }
    }
}
