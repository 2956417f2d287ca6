/*
 * Declares three accessors returning an Scm, an Scn and an object list.
 */
namespace eeo160j
{
	internal interface CaldaVio
	{
		Scm yD();

		Scn yy();

		SlF<object> yS();
	}
}
