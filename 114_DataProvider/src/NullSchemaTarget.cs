/*
 * Holds no state and has only a parameterless constructor.
 */
namespace DataProvider
{
	internal class NullSchemaTarget
	{
		public NullSchemaTarget()
		{
		}
	}
}
