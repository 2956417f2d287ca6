/*
 * Declares no members and inherits everything from ModulusFormatter; the lookup table maps MATHMOD
 * here.
 */
namespace Formatters
{
	internal class MathModFormatter : ModulusFormatter
	{
	}
}
