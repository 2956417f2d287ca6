/*
 * Runs the inherited l step with an HGF whose authUrlName is "AccessToken".
 */
using MelmeTro.ConnectionFramework;


namespace fx230n
{
	internal class HGD : HLR, iJ
	{
		public void vH(aDt context)
		{
			l(context, new HGF("AccessToken"));
		}
	}
}
