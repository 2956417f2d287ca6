/*
 * Declares no members and inherits everything from IsLessFormatter; the lookup table maps LESSTHAN
 * here.
 */
namespace Formatters
{
	internal class LessThanFormatter : IsLessFormatter
	{
	}
}
