/*
 * Overrides Gy so that each call returns a new FBA as BI.
 */
namespace rfo150q
{
	internal sealed class FBn : qK
	{
		public override BI Gy()
		{
			BI result = new FBA() ;
			return result ;
		}
	}
}
