/*
 * Supplies a new FBv, which delegates query-property building to FBO.
 */
using System.Data.Common;
using System.Resources;
namespace beldatia
{
	internal sealed class FBR : Ns
	{
		public override Ny Bh()
		{
			Ny handler = new FBv();
			return handler;
		}
	}
}
