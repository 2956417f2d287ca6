/*
 * Runs VmR.s with a VpW for the AccessToken operation, so VpW.qE picks the scopes.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class VpS : VmR, mH
	{
		public void wn(VAz context)
		{
			s(context, new VpW("AccessToken"));
		}
	}
}
