/*
 * Runs the inherited l step with an HGF whose authUrlName is "RefreshToken".
 */
using MelmeTro.ConnectionFramework;


namespace fx230n
{
	internal class HyW : HLR, iJ
	{
		public void vH(aDt context)
		{
			l(context, new HGF("RefreshToken"));
		}
	}
}
