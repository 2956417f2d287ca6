/*
 * Extends EF Core's relational logging definitions with one public nullable EventDefinitionBase
 * field.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

#nullable enable

namespace Annotations

{
    public class LoggingDefinitionsBase : RelationalLoggingDefinitions
    {
        public EventDefinitionBase? H;
    }
}
