/*
 * Declares no members and inherits everything from PowFormatter; the lookup table maps MATHPOW
 * here.
 */
namespace Formatters
{
	internal class MathPowFormatter : PowFormatter
	{
	}
}
