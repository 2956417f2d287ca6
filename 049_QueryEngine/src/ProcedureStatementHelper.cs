/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace QueryEngine
{
	internal class ProcedureStatementHelper
	{
		public ProcedureStatementHelper()
		{
		}
	}
}
