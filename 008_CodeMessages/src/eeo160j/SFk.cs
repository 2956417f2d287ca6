/*
 * Single-method contract testing a piZ item together with a name string.
 */
namespace eeo160j
{
	internal interface SFk
	{
		bool TO(piZ item, string name);
	}
}
