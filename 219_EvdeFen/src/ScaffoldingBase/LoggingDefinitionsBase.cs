/*
 * Extends relational logging definitions with one public event definition field, which the
 * constructor leaves unset.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace ScaffoldingBase
{
    public class LoggingDefinitionsBase : RelationalLoggingDefinitions
    {
        public EventDefinitionBase EventDefinition;
        public LoggingDefinitionsBase()
        { }
    }
}
