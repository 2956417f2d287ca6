/*
 * Logging definitions type with no definitions of its own; it only calls LoggingDefinitionsBase's
 * parameterless constructor.
 */
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{

    public class CDataLoggingDefinitions : LoggingDefinitionsBase
    {
        public CDataLoggingDefinitions()
            : base()
        {
        }
    }
}
