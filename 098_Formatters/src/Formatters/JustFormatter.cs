/*
 * Declares no members and inherits everything from LeftJustifyFormatter; the lookup table maps
 * JUST here.
 */
namespace Formatters
{
	internal class JustFormatter : LeftJustifyFormatter
	{
	}
}
