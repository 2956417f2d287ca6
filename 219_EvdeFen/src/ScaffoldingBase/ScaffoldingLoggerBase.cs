/*
 * Base for scaffolding loggers; the parameterless constructor passes a null scaffolding logger to
 * DiagnosticsScaffoldingBase.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace ScaffoldingBase
{
	public abstract class ScaffoldingLoggerBase : DiagnosticsScaffoldingBase
	{
		public ScaffoldingLoggerBase()
			: this((IDiagnosticsLogger<DbLoggerCategory.Scaffolding>)null)
		{
		}

		public ScaffoldingLoggerBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
			: base(logger)
		{
		}
	}
}
