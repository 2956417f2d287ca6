/*
 * Runs the inherited F step with an HGF whose authUrlName is "AdminAuthURL", the value HGF.bG
 * checks when choosing scopes.
 */
using MelmeTro.ConnectionFramework;


namespace fx230n
{
	internal class HGi : HLU, iJ
	{
		public void vH(aDt context)
		{
			this.F(context, new HGF("AdminAuthURL"));
		}
	}
}
