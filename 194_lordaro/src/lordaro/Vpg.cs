/*
 * Runs VmX.I with a VpW for AdminAuthURL, the case in which VpW.qE may send the scope list without
 * offline_access.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class Vpg : VmX, mH
	{
		public void wn(VAz context)
		{
			I(context, new VpW("AdminAuthURL"));
		}
	}
}
