/*
 * Declares no members and inherits everything from SubtractFormatter; the lookup table maps
 * MATHSUB here.
 */
namespace Formatters
{
	internal class MathSubFormatter : SubtractFormatter
	{
	}
}
