/*
 * Declares no members and inherits everything from ImplodeFormatter; the lookup table maps JOIN
 * here.
 */
namespace Formatters
{
	internal class JoinFormatter : ImplodeFormatter
	{
	}
}
