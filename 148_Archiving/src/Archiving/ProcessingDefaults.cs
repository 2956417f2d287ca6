/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Archiving
{
	internal class ProcessingDefaults
	{
	}
}
