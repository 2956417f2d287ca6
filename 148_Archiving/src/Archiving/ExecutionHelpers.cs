/*
 * Holds no members, and its private constructor stops code outside the class from creating
 * instances.
 */
namespace Archiving
{
	internal class ExecutionHelpers
	{
		private ExecutionHelpers()
		{
		}
	}
}
