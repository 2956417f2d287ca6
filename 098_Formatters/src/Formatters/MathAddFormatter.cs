/*
 * Declares no members and inherits everything from AddFormatter; the lookup table maps MATHADD
 * here.
 */
namespace Formatters
{
	internal class MathAddFormatter : AddFormatter
	{
	}
}
