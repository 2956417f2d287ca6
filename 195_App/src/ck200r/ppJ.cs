/*
 * Overrides oH to return a new hDp built on the backtick pattern "`{0}`" on each call.
 */
namespace ck200r
{

	using o200r;
	using q200r;

	internal class ppJ : bK
	{
		public override hDp oH()
		{
			hDp format = new hDp("`{0}`", hDp.S.i(), true, false, true, false, false, true);
			return format;
		}
	}

}
