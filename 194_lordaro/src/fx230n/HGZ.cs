/*
 * Runs the inherited W step with an HGF whose authUrlName is "AuthURL".
 */
using MelmeTro.ConnectionFramework;


namespace fx230n
{
	internal class HGZ : HLO, iJ
	{
		public void vH(aDt context)
		{
			this.W(context, new HGF("AuthURL"));
		}
	}
}
