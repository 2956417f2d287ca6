/*
 * Subclasses the relational logging definitions and adds one public field, Definition.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Annotations {
    public class LoggingDefinitionsBase : RelationalLoggingDefinitions {

		public EventDefinitionBase Definition;
	}
}
