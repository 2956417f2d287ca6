/*
 * Combines Sle with a list of SlR, adding three members that take or return another SBD.
 */
namespace eeo160j
{
	internal interface SBD : Sle, System.Collections.Generic.IList<SlR>, System.Collections.Generic.ICollection<SlR>, System.Collections.Generic.IEnumerable<SlR>, System.Collections.IEnumerable
	{
		int GI(SBD other);

		SBD LU();

		void Gv(SBD other);
	}
}
