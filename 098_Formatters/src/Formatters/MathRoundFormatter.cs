/*
 * Declares no members and inherits everything from RoundFormatter; the lookup table maps MATHROUND
 * here.
 */
namespace Formatters
{
	internal class MathRoundFormatter : RoundFormatter
	{
	}
}
