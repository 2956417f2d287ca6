/*
 * Holds no members; the private constructor prevents instances.
 */
namespace QueryEngine
{
	class StaticProcedureHelpers
	{
		private StaticProcedureHelpers()
		{
		}
	}

}
