/*
 * Extends the relational logging definitions with one public event-definition field.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Dto.TypeMappings {
	/// <inheritdoc/>
	public class LoggingDefinitionsBase : RelationalLoggingDefinitions {
		public EventDefinitionBase S;
	}
}
