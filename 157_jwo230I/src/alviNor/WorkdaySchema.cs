/*
 * Declares WorkdaySchema, an internal type with no members.
 */
namespace alviNor
{
	internal class WorkdaySchema
	{
	}
}
