using Microsoft.EntityFrameworkCore.Diagnostics;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
	/// <summary>
	/// Adds no definitions of its own; it only gives the provider its own logging definitions type.
	/// </summary>
	public class CDataLoggingDefinitions : LoggingDefinitionsBase
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="CDataLoggingDefinitions" /> class.
		/// </summary>
		public CDataLoggingDefinitions()
		{
		}
	}
}
